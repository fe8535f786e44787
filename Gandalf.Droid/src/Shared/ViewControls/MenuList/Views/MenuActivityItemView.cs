/*
 * Shows a menu row with a text label and an animated spinner on the right. Initialize builds both
 * children, tints the spinner with the dark theme's brand color, lays them out and starts the
 * spinner. After inflation, a delayed binding ties the label to TextModel and IsActive to
 * AnimateSpinner. Setting AnimateSpinner either shows and starts the animation, or hides and stops
 * it.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.Controllers.RuleControllers.Implementation.AttatchedProperties;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.MenuList.Views
{
    [Register("gandalf.droid.shared.viewcontrols.menulist.views.MenuActivityItemView")]
    public class MenuActivityItemView : BaseMenuItemView<ActivityMenuItemViewModel>
	{
		LabelControl _label;
		ImageControl _spinner;

        public MenuActivityItemView(Context context) : base(context)
		{
            Initialize();
		}

		public MenuActivityItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public MenuActivityItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			_label = this.InitAndAdd<LabelControl>();
			// The spinner needs a fixed id because the label's LeftOf rule refers to it.
			_spinner = this.InitAndAdd<ImageControl>(Resource.Id.menu_item_spinner);
			_spinner.SetImageResource(Resource.Animation.progress);
            _spinner.TintImage(SharedThemeManager.DarkTheme.Brand.ToDroidColor());

            SetupLayout();
            // Starts animating right away, so the spinner shows until the IsActive binding sets a
            // value.
            UpdateSpinnerAnimationState(true);
		}

		void SetupLayout()
		{
			// The label stretches from the parent's start to the spinner, so long text stops
			// before the spinner.
			_label.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendRule(LayoutRules.AlignParentStart)
				  .AppendRule(LayoutRules.LeftOf, _spinner.Id)
				  .AppendMargins(_firstViewLeftPadding, 0, Context.GetPxValue(20), 0);

			_spinner.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendRule(LayoutRules.AlignParentEnd)
				  .AppendMargins(0, 0, Context.GetPxValue(20), 0);
		}
		
		void SetupColorStates()
		{
            var colorList = GetPressedColorStates();
            _label.SetTextColor(colorList);
		}

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<MenuActivityItemView, ActivityMenuItemViewModel>();
                set.Bind(_label).To(vm => vm.TextModel);             
                set.Bind().For(v => v.AnimateSpinner).To(vm => vm.IsActive);          
                set.Apply();
            });
        }

        void UpdateSpinnerAnimationState(bool animateSpinner)
		{
			// Only an AnimationDrawable is started or stopped here; with any other drawable,
			// visibility is left as it is.
			if(_spinner.Drawable is AnimationDrawable animationDrawable)
			{
				if(animateSpinner)
				{
					_spinner.Visibility = ViewStates.Visible;
					animationDrawable.Start();
				}
				else
				{
					_spinner.Visibility = ViewStates.Gone;
					animationDrawable.Stop();
				}
			}
		}
		
		/// <summary>
		/// Serves as the binding target for IsActive: setting it calls UpdateSpinnerAnimationState,
		/// while the getter returns false whatever the spinner is doing.
		/// </summary>
		public bool AnimateSpinner
		{
			get { return false; }
			set { UpdateSpinnerAnimationState(value); }
		}
	}
}
