/*
 * Specialises the animation control for noise: it supplies an SENoise animation. Whenever Values
 * is set, it derives the model's automatic flag and value count from the collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.Util;
using Gandalf.ViewModels.FineTuning;
using Gandalf.Views.SoundEnhancer;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
	public class SENoiseAnimationControl : SEAnimationControl<NoiseModel>
	{
		public SENoiseAnimationControl(Context context) : base(context)
		{
		}

		public SENoiseAnimationControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public SENoiseAnimationControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		internal override SEAnimation<NoiseModel> CreateAnimation()
		{
			return new SENoise(Context);
		}

		public override ObservableCollection<SEFeatureValueViewModel> Values {
			get
			{
				return base.Values;
			}
			set
			{
				base.Values = value;

				if (value != null)
				{
					var last = value.LastOrDefault();

					if (last != null)
					{
						// Runs after the base setter has already rebuilt the state labels. The
						// flag comes from the first feature value of the last entry, and
						// ValueCount feeds the auto-mode threshold in SENoise.
						animation.Model.HasAutomatic = last.FeatureValues[0] == "PerEnvironment";
						animation.Model.ValueCount = value.Count;
					}
				}
			}
		}
	}
}
