/*
 * Carries one nudge's definition as read from JSON, with each property bound to a lowercase key
 * through Newtonsoft.Json attributes. NudgeInformation's constructor copies all ten values into a
 * cache entry, which then adds its own display state on top.
 */
using System;
using Newtonsoft.Json;
using CyveZo.App.Model;

namespace Gandalf.Nudging
{
	public class NudgeDescriptor
	{
		[JsonProperty("nudgekeyheader")]
		public String NudgeKeyHeader { get; set; }

		[JsonProperty("nudgekey")]
		public String NudgeKey { get; set; }

		[JsonProperty("nudgeimage")]
		public String NudgeImage { get; set; }

		[JsonProperty("tiptype")]
		public TipType TipType { get; set; }

		[JsonProperty("nudgeitem")]
		public NudgeItem NudgeItem { get; set; }

		[JsonProperty("startday")]
		public int StartDay { get; set; }

		[JsonProperty("environmentid")]
		public int EnvironmentID { get; set; }

		[JsonProperty("satisfy")]
		public int Satisfy { get; set; }

		[JsonProperty("usecountbeforeskip")]
		public int UseCountBeforeSkip { get; set; }

		[JsonProperty("guidingtipgroup")]
		public GuidingTipGroup GuidingTipGroup { get; set; }
	}

}
