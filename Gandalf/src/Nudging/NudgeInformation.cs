/*
 * Holds one nudge as a cache entry: the definition fields copied from a NudgeDescriptor, plus
 * changeable display state such as Shown, Skipped and UsedCount. NudgingCache matches entries by
 * NudgeKey and NudgeKeyHeader, and listeners on ShownComplete learn when Shown flips. The two
 * predicates sort a nudge into the top carousel or quick button group by its NudgeItem.
 */
using System;
using Gandalf.Classes;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;

namespace Gandalf.Nudging
{
    public class NudgeInformation : ICacheItem
    {
        /// <summary>
        /// Backing field for Shown, so the setter can tell a real change from a repeated value.
        /// </summary>
        private bool shown = false;

        public NudgeInformation()
        {
        }

        /// <summary>
        /// Copies every descriptor value, while IsNew, Shown, Skipped, Configured and UsedCount
        /// keep their defaults. A null descriptor throws NullReferenceException on the first
        /// assignment.
        /// </summary>
        public NudgeInformation(NudgeDescriptor descriptor)
        {
            this.NudgeKeyHeader = descriptor.NudgeKeyHeader;
            this.NudgeKey = descriptor.NudgeKey;
            this.NudgeImage = descriptor.NudgeImage;
            this.TipType = descriptor.TipType;
            this.NudgeItem = descriptor.NudgeItem;
            this.StartDay = descriptor.StartDay;
            this.EnvironmentID = descriptor.EnvironmentID;
            this.Satisfy = descriptor.Satisfy;
            this.UseCountBeforeSkip = descriptor.UseCountBeforeSkip;
            this.GuidingTipGroup = descriptor.GuidingTipGroup;
        }

		public event EventHandler ShownComplete;

		void OnShownComplete()
		{
			ShownComplete.Raise(this, EventArgs.Empty);
		}

		public bool IsNew { get; set; }
        public String NudgeKeyHeader { get; set; }
        public String NudgeKey { get; set; }
        public String NudgeImage { get; set; }
        public TipType TipType { get; set; }
        public NudgeItem NudgeItem { get; set; }
        public int StartDay { get; set; }
		public int EnvironmentID { get; set; }
        public int Satisfy { get; set; }
        public int UseCountBeforeSkip { get; set; }
        public GuidingTipGroup GuidingTipGroup { get; set; }

        public bool Shown
		{
			get => shown;
			set
			{
				// Raises ShownComplete only on an actual change, in either direction: setting true
				// twice raises once, and going from true back to false raises again.
				if (value != shown)
				{
					shown = value;
					OnShownComplete();
				}
			}
		}

		public bool Skipped { get; set; }
        public bool Configured { get; set; }
        public bool ShowFromArchive { get; set; } = false;
        public int UsedCount { get; set; }

        /// <summary>
        /// True only for the five program NudgeItem values listed; any other value gives false.
        /// </summary>
        public bool IsTopCarouselNudge()
        {
            if (NudgeItem == NudgeItem.RestaurantProgram ||
                NudgeItem == NudgeItem.AllAroundProgram ||
                NudgeItem == NudgeItem.OutdoorProgram ||
                NudgeItem == NudgeItem.MusicProgram ||
                NudgeItem == NudgeItem.UltraFocusProgram)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same kind of test for the seven quick button values.
        /// </summary>
        public bool IsQuickButtonNudge()
        {
            if (NudgeItem == NudgeItem.QuickButtonsAll ||
                NudgeItem == NudgeItem.QuickButtonNoiseFilterWind ||
                NudgeItem == NudgeItem.QuickButtonSpeechFocus ||
                NudgeItem == NudgeItem.QuickButtonHearEveryone ||
                NudgeItem == NudgeItem.QuickButtonSpeechClarity ||
                NudgeItem == NudgeItem.QuickButtonTrebleAndBass ||
                NudgeItem == NudgeItem.QuickButtonNoiseFilter)
            {
                return true;
            }

            return false;
        }
    }
}
