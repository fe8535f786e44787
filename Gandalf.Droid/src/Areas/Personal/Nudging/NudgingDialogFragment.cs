/*
 * Presents a nudge as a translucent full-window dialog. An overlay covers the screen except for
 * holes cut over the highlighted areas, and a card with title, message and buttons sits next to
 * the first area with an arrow pointing at it. NudgingDialogViewModel supplies the rectangles,
 * direction, colours and buttons through bindings made in OnCreateView. Setters on this fragment
 * turn those values into holes and colours, and a global layout listener places the card and arrow
 * once real view sizes are known.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Gandalf.Common.Localization;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Nudging;
using Gandalf.ViewModels.Nudging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using System;

namespace Gandalf.Droid.Areas.Personal.Nudging
{
    [Register("gandalf.droid.areas.personal.nudging.NudgingDialogFragment")]
    public class NudgingDialogFragment : MvxDialogFragment<NudgingDialogViewModel>
    {
        private LabelControl title;
        private LabelControl message;
        /// <summary>
        /// Overlay hole rectangles, rebuilt by the NudgeRectangles setter with one entry per
        /// rectangle, in the same order.
        /// </summary>
        private RectF[] holes;
        /// <summary>
        /// Tint for the bottom arrow, kept equal to the last ButtonsColor value.
        /// </summary>
        private Android.Graphics.Color bgColorButtons = Android.Graphics.Color.ParseColor("#6D6D72");
        /// <summary>
        /// Tint for the top, left and right arrows, kept equal to the last CardColor value.
        /// </summary>
        private Android.Graphics.Color bgColor = Android.Graphics.Color.ParseColor("#6D6D72");
        private ImageView arrow_left;
        private ImageView arrow_top;
        private ImageView arrow_right;
        private ImageView arrow_bottom;
        private CardView dlg;
        private HorizontalEqualLayout buttonsContainer;
        private NudgeRectangle[] nudgeRectangles;
        private NudgeDirection nudgeDirection;
        public static int ARROW_LEFT = 0;
        public static int ARROW_RIGHT = 1;
        public static int ARROW_TOP = 2;
        public static int ARROW_BOTTOM = 3;

        public NudgingDialogFragment()
        {
        }

        public NudgingDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // A translucent platform theme, so the screen behind shows through wherever the
            // overlay leaves it visible.
            var theme = Android.Resource.Style.ThemeTranslucent;

            return new Dialog(Activity, theme) { Window = { Attributes = { WindowAnimations = Resource.Style.DialogAnimation } } };
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            this.EnsureBindingContextIsSet();

            var view = this.BindingInflate(Resource.Layout.NudgingDialog, container);

            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Cancelable = true;

            title = view.FindViewById<LabelControl>(Resource.Id.dialog_title);
            message = view.FindViewById<LabelControl>(Resource.Id.dialog_message);
            dlg = view.FindViewById<CardView>(Resource.Id.lyt_dialog);

            // Card styling: compat padding on, corner-overlap prevention off, a 5 dp radius (10 px
            // at density 2.0) and no elevation.
            dlg.PreventCornerOverlap = false;
            dlg.UseCompatPadding = true;
            dlg.Radius = 5 * Resources.DisplayMetrics.Density;
            dlg.Elevation = 0;

            buttonsContainer = view.FindViewById<HorizontalEqualLayout>(Resource.Id.dialogButtonsContainer);
            buttonsContainer.ShowDividers = true;
            buttonsContainer.DividerColor = SharedThemeManager.LightTheme.Divider.ToDroidColor();
            buttonsContainer.ItemTemplateId = Resource.Layout.LCNudgingDialogButtonsItem;

            var set = this.CreateBindingSet<NudgingDialogFragment, NudgingDialogViewModel>();

            set.Bind(title).To(vm => vm.TitleViewModel);
            set.Bind(message).To(vm => vm.MessageViewModel);

            set.Bind(this).For(t => t.NudgeRectangles).To(vm => vm.NudgeRectangles);
            set.Bind(this).For(t => t.NudgeDirection).To(vm => vm.NudgeDirection);
            set.Bind(this).For(t => t.CardColor).To(vm => vm.BackgroundColor);
            set.Bind(this).For(t => t.ButtonsColor).To(vm => vm.ButtonBackgroundColor);
            set.Bind(buttonsContainer).For(t => t.ItemsSource).To(vm => vm.Buttons);

            set.Apply();

            // Runs after Apply, so holes already holds the rectangles the binding pushed in; the
            // overlay receives that array once, and later changes to NudgeRectangles are not
            // forwarded to it from here.
            SetupDialogAndHoles(view);

            return view;
        }

        /// <summary>
        /// The getter returns a fixed colour whatever was set; the setter paints the card and
        /// stores the colour as the tint for the top, left and right arrows.
        /// </summary>
        public Android.Graphics.Color CardColor
        {
            get
            {
                return Android.Graphics.Color.AliceBlue;
            }

            set
            {
                dlg.SetCardBackgroundColor(value.ToArgb());
                bgColor = value;
            }
        }

        /// <summary>
        /// Same pattern as CardColor: the setter fills the button row's background and stores the
        /// colour as the bottom arrow's tint.
        /// </summary>
        public Android.Graphics.Color ButtonsColor
        {
            get
            {
                return Android.Graphics.Color.AliceBlue;
            }

            set
            {
                buttonsContainer.SetBackgroundColor(value);
                bgColorButtons = value;
            }
        }

        /// <summary>
        /// Adds the overlay at index 0 so it is drawn beneath the card and arrows, then registers a
        /// listener that is never removed and so runs on every layout pass of the parent.
        /// </summary>
        void SetupDialogAndHoles(Android.Views.View view)
        {
            var parentView = (FrameLayout)view.FindViewById(Resource.Id.lyt_parent);

            var overlay = new OverlayWithHoles(Activity, null);
            parentView.AddView(overlay, 0);
            overlay.SetHoles(holes);


            parentView.ViewTreeObserver.GlobalLayout += (s, args) =>
            {
                // With no rectangles bound yet, or an empty array, the listener leaves everything
                // as it is.
                if (NudgeRectangles == null)
                    return;

                if (NudgeRectangles.Length > 0)
                {
                    // In vertical mode only the first rectangle decides whether the card goes
                    // above or below.
                    if (NudgeDirection.Equals(NudgeDirection.Vertical))
                    {
                        // A rectangle in the lower half gets the card above it; for example, in a
                        // 2000 px tall parent a top of 1400 is more than 1000, so the bottom arrow
                        // is used.
                        if (NudgeRectangles[0].NudgeWindowY > parentView.Height / 2)
                        {
                            arrow_bottom = (ImageView)view.FindViewById(Resource.Id.iv_arrow_bottom);
                            arrow_bottom.Visibility = ViewStates.Visible;
                            arrow_bottom.SetColorFilter(bgColorButtons);

                            // An arrow that was just made visible has no height until it is
                            // measured, so positioning waits for a later layout pass.
                            if (arrow_bottom.Height > 0)
                            {
                                // Centres the arrow on the rectangle: X 100, width 300 and arrow
                                // width 40 give 100 + 130 = 230. Its top sits 1.25 arrow heights
                                // above the rectangle, e.g. 1400 - 50 = 1350 for a 40 px arrow.
                                arrow_bottom.SetX((int)NudgeRectangles[0].NudgeWindowX + (int)(NudgeRectangles[0].NudgeWindowWidth - arrow_bottom.Width) / 2);
                                arrow_bottom.SetY((int)NudgeRectangles[0].NudgeWindowY - arrow_bottom.Height * 5 / 4);

                                ((RelativeLayout.LayoutParams)dlg.LayoutParameters).LeftMargin = arrow_bottom.Width;
                                ((RelativeLayout.LayoutParams)dlg.LayoutParameters).RightMargin = arrow_bottom.Width;
                                // The card's bottom lands a quarter arrow height below the arrow's
                                // top, so it covers the arrow's upper quarter.
                                dlg.SetY(arrow_bottom.GetY() - dlg.Height + arrow_bottom.Height / 4);
                                dlg.RequestLayout();
                            }
                        }
                        else
                        {
                            arrow_top = (ImageView)view.FindViewById(Resource.Id.iv_arrow_top);
                            arrow_top.Visibility = ViewStates.Visible;
                            arrow_top.SetColorFilter(bgColor);
                            if (arrow_top.Height > 0)
                            {
                                // ys is the rectangle's bottom edge. The arrow starts a quarter of
                                // its height below ys and the card starts one full arrow height
                                // below ys, so the card covers the arrow's last quarter.
                                var ys = (int)(NudgeRectangles[0].NudgeWindowY + NudgeRectangles[0].NudgeWindowHeight);
                                arrow_top.SetX((int)NudgeRectangles[0].NudgeWindowX + (int)(NudgeRectangles[0].NudgeWindowWidth - arrow_top.Width) / 2);
                                arrow_top.SetY(ys + arrow_top.Height / 4);

                                ((RelativeLayout.LayoutParams)dlg.LayoutParameters).LeftMargin = arrow_top.Width;
                                ((RelativeLayout.LayoutParams)dlg.LayoutParameters).RightMargin = arrow_top.Width;
                                dlg.SetY(ys + arrow_top.Height);
                                dlg.RequestLayout();
                            }
                        }
                    }
                    else
                    {
                        // Centres the card vertically on the first rectangle through its top
                        // margin, e.g. top 400, height 80 and card height 200 give 400 + 0.5 * (80
                        // - 200) = 340.
                        int yPosStart = (int)(NudgeRectangles[0].NudgeWindowY + 0.5 * (NudgeRectangles[0].NudgeWindowHeight - dlg.Height));

                        ((RelativeLayout.LayoutParams)dlg.LayoutParameters).TopMargin = yPosStart;
                        int i = 0;
                        // Each rectangle picks a side by comparing its left edge with half the
                        // card width. Either arrow is centred vertically on the card and overlaps
                        // the card's edge by a quarter of the arrow's width.
                        foreach (var r in nudgeRectangles)
                        {
                            if ((NudgeRectangles[i].NudgeWindowX) > dlg.Width / 2)
                            {
                                arrow_right = view.FindViewById<ImageView>(Resource.Id.iv_arrow_right);

                                arrow_right.Visibility = ViewStates.Visible;
                                arrow_right.SetColorFilter(bgColor);
                                arrow_right.SetY(dlg.Top + (dlg.Height - arrow_right.Height) / 2);
                                arrow_right.SetX(dlg.Left + dlg.Width - arrow_right.Width / 4);
                            }
                            else
                            {
                                arrow_left = view.FindViewById<ImageView>(Resource.Id.iv_arrow_left);
                                arrow_left.Visibility = ViewStates.Visible;
                                arrow_left.SetColorFilter(bgColor);
                                arrow_left.SetY(dlg.Top + (dlg.Height - arrow_left.Height) / 2);
                                arrow_left.SetX(dlg.Left - arrow_left.Width * 3 / 4);
                            }
                            i++;
                        }

                        // The side margins are twice the arrow width. The left arrow's width is
                        // used once the left branch has run in any pass; otherwise the right
                        // arrow's width is used.
                        var margin = 2 * (arrow_left == null ? arrow_right.Width : arrow_left.Width);
                        ((RelativeLayout.LayoutParams)dlg.LayoutParameters).LeftMargin = margin;
                        ((RelativeLayout.LayoutParams)dlg.LayoutParameters).RightMargin = margin;
                        dlg.RequestLayout();
                    }
                }
            };
        }

        public NudgeRectangle[] NudgeRectangles
        {
            get
            {
                return nudgeRectangles;
            }

            // Converts each rectangle from position and size to RectF edges, e.g. X 100, Y 400,
            // width 300 and height 80 become left 100, top 400, right 400, bottom 480.
            set
            {
                nudgeRectangles = value;
                holes = new RectF[nudgeRectangles.Length];
                int i = 0;
                foreach (var r in nudgeRectangles)
                {
                    holes[i++] = new RectF((float)r.NudgeWindowX, (float)r.NudgeWindowY, (float)(r.NudgeWindowX + r.NudgeWindowWidth), (float)(r.NudgeWindowY + r.NudgeWindowHeight));
                }
            }
        }

        public NudgeDirection NudgeDirection
        {
            get
            {
                return nudgeDirection;
            }

            set
            {
                nudgeDirection = value;
            }
        }
    }
}
