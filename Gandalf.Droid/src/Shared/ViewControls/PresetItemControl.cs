/*
 * Presents one program item: an autosizing name label, a main icon, a small round side label and a
 * TSG icon, all bound to a ProgramItemViewModel. Child views are found after inflation, and
 * binding happens then or, when there is no data context yet, through DelayBind. The visibility
 * flags feed ReflectTSGState, which chooses to show the side label, the TSG icon or neither, and
 * sets the main icon's clip fractions to leave room for whichever one is shown. The side label's
 * circle takes its colour from SideBackgroundColor, which is bound to the name's current colour.
 */
namespace Gandalf.Droid.Shared.ViewControls
{
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Graphics.Drawables.Shapes;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Gandalf.Droid;
    using Gandalf.Droid.Areas.Main;
    using Gandalf.Droid.Cross.Bindings;
    using Gandalf.Droid.Extensions;
    using Gandalf.Droid.Shared.GNBindableLayouts;
    using Gandalf.Home.Program;
    using MvvmCross.Binding.BindingContext;

    [Register("gandalf/droid/shared/viewcontrols/PresetItemControl")]
    public class PresetItemControl : GNLinearLayout<ProgramItemViewModel>
    {
        #region Attributes

        /// <summary>
        /// Starts true, so until a binding sets it, the side-label case is the one ReflectTSGState
        /// would pick.
        /// </summary>
        private bool _isSideVisible = true;
        private AutosizeLabelControl _textView;
        private ImageControl _iconView;
        private LabelControl _sideLabel;
        private ImageControl _tsgIcon;
        private bool _isTSGVisible;
        private string _programIconName;

        #endregion

        /// <summary>
        /// Oval drawn behind the side label; its paint colour is the storage behind
        /// SideBackgroundColor.
        /// </summary>
        private ShapeDrawable _sideCircleBackground;

        #region Contructor

        public PresetItemControl(Context context)
            : base(context)
        {
            this.Initialize();
        }

        public PresetItemControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Initialize();
        }

        public PresetItemControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            this.Initialize();
        }
        #endregion
        private void Initialize()
        {
            this._sideCircleBackground = new ShapeDrawable(new OvalShape());
            this._sideCircleBackground.SetIntrinsicHeight(this.Context.GetPxValue(9f));
            this._sideCircleBackground.SetIntrinsicWidth(this.Context.GetPxValue(9f));
            this._sideCircleBackground.Paint.Color = this.SideBackgroundColor;
        }
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            this._textView = this.FindViewById<AutosizeLabelControl>(Resource.Id.gn_control_main_textview);
            this._iconView = this.FindViewById<ImageControl>(Resource.Id.gn_control_main_iconview);
            this._sideLabel = this.FindViewById<LabelControl>(Resource.Id.gn_control_main_sideiconview);
            // The circle must already exist from Initialize, because this same drawable instance
            // is attached to the side label here.
            this._sideLabel.Background = this._sideCircleBackground;
            this._sideLabel.SetTextColor(Color.Black);
            this._tsgIcon = this.FindViewById<ImageControl>(Resource.Id.gn_control_main_tsgiconview);

            // Binds at once when a data context is already set and otherwise defers to DelayBind.
            // BindView checks for null again, so a deferred call made with no context adds
            // nothing.
            if (this.DataContext != null)
            {
                BindView();
            }
            else
            {
                this.DelayBind(BindView);
            }
        }

        private void BindView()
        {
            if (this.DataContext == null)
            {
                return;
            }
            var set = this.CreateBindingSet<PresetItemControl, ProgramItemViewModel>();
            set.Bind(this._textView).To(vm => vm.Name);
            set.Bind(this._iconView).To(vm => vm.Icon);
            set.Bind(this._tsgIcon).For("ImageSrc").To(s => s.TSGIcon);
            set.Bind(this._tsgIcon).For("Tint").To(s => s.Icon.CurrentColor);
            set.Bind(this._textView).For(tv => tv.Alpha).To(vm => vm.TitleAlpha);
            set.Bind(this._sideLabel).For(t => t.Text).To(s => s.SideLabel.Text);
            set.Bind(this._sideLabel).For(v => v.BindTestIdentifier()).To(s => s.SideLabel.UITestID);
            // Bindings with no target apply to this control itself, and their setters drive
            // ReflectTSGState and the circle colour.
            set.Bind().For(t => t.SideBackgroundColor).To(p => p.Name.CurrentColor);
            set.Bind().For(t => t.IsSideVisible).To(s => s.SideVisible);
            set.Bind().For(t => t.IsTSGVisible).To(s => s.TSGVisible);
            set.Bind().For(t => t.ProgramIconName).To(s => s.Icon.IconName);
            set.Bind().For(t => t.Enabled).To(s => s.Enabled);

            set.Apply();
        }
        /// <summary>
        /// Side visibility takes priority: when IsSideVisible is true, the side label shows and the
        /// TSG icon is hidden whatever IsTSGVisible says; otherwise IsTSGVisible decides. Clip
        /// values of 0 turn off ImageControl's clipping.
        /// </summary>
        private void ReflectTSGState()
        {
            if (!this.IsSideVisible)
            {
                if (this.IsTSGVisible)
                {
                    // Example: on a 100 px wide icon, 0.73 and 0.64 cut from x 64 to 100 and from
                    // y 0 to 27, with radius min(64, 27) / 2 = 13.5, a smaller cut than the 0.54
                    // pair used for the side label.
                    this._iconView.ClipTopRect = 0.73f;
                    this._iconView.ClipLeftRect = 0.64f;
                    this._tsgIcon.Visibility = ViewStates.Visible;
                    this._sideLabel.Visibility = ViewStates.Gone;
                }
                else
                {
                    this._iconView.ClipTopRect = 0;
                    this._iconView.ClipLeftRect = 0;
                    this._tsgIcon.Visibility = ViewStates.Gone;
                    this._sideLabel.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                this._iconView.ClipTopRect = 0.54f;
                this._iconView.ClipLeftRect = 0.54f;
                this._sideLabel.Visibility = ViewStates.Visible;
                this._tsgIcon.Visibility = ViewStates.Gone;
            }
        }

        #region Properties
        public bool IsTSGVisible
        {
            get
            {
                return this._isTSGVisible;
            }

            set
            {
                // SetProperty stores the value, and the callback reruns ReflectTSGState so the
                // icons follow the new flag.
                this.SetProperty(ref this._isTSGVisible, value, (obj) =>
                {
                    this.ReflectTSGState();
                });
            }
        }

        public bool IsSideVisible
        {
            get
            {
                return this._isSideVisible;
            }

            set
            {
                this.SetProperty(ref this._isSideVisible, value, (obj) =>
                {
                    this.ReflectTSGState();
                });
            }
        }

        public string ProgramIconName
        {
            get
            {
                return this._programIconName;
            }

            set
            {
                // Reruns ReflectTSGState on every assignment, whether or not the name changed.
                this._programIconName = value;
                this.ReflectTSGState();
            }
        }

        public Color SideBackgroundColor
        {
            get
            {
                return this._sideCircleBackground.Paint.Color;
            }

            set
            {
                this._sideCircleBackground.Paint.Color = value;
            }
        }
        #endregion
    }
}
