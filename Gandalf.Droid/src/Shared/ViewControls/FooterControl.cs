/*
 * Draws a fixed-height footer bar with an optional centred pagination label, a row of buttons and
 * a top border line, all driven by a FooterViewModel through MvvmCross bindings. Assigning
 * ButtonViewModelList subscribes weakly to the collection, and every later change rebuilds all
 * button views through BindButtonList. OnMeasure gives each child the footer's height, and
 * OnLayout splits the width into equal zones, one per button view. AddButtonsFromSplashScreen is a
 * separate path: it sets the list field directly and copies values into new buttons once, without
 * a subscription or DataContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Factories;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using MvvmCross.WeakSubscription;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/FooterControl")]
    public class FooterControl : ViewGroupBase<FooterControl, FooterViewModel>
    {
        /// <summary>
        /// Footer height in pixels, from 48 units through GetPxValue; OnMeasure uses it as the
        /// footer's height whatever height spec the parent passes.
        /// </summary>
        int _defaultHeight;
        /// <summary>
        /// Stroke width in pixels of the top border that OnDraw paints.
        /// </summary>
        int _borderHeight;

        ObservableCollection<ToolbarButtonViewModel> _buttonList;
        MvxNotifyCollectionChangedEventSubscription _buttonListListener;
        /// <summary>
        /// Button views currently added as children. BindButtonList and AddButtonsFromSplashScreen
        /// add to it, RemoveButtons empties it, and OnLayout uses its count to size zones.
        /// </summary>
        protected List<ButtonControl> _buttonViews;
        LabelControl _pagination;
        PaginatorViewModel _paginatorViewModel;

        public FooterControl(Context context) : base(context)
        {
            Initialize();
        }

        public FooterControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FooterControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Shared by every constructor, so each inflation path gets the same child label, empty
        /// button list and drawing flag.
        /// </summary>
        void Initialize()
        {
            _defaultHeight = Context.GetPxValue(48);
            _borderHeight = Context.GetPxValue(1);
            _pagination = this.InitAndAdd<LabelControl>();
            _buttonViews = new List<ButtonControl>();
            // ViewGroups skip OnDraw by default, so without this the top border would never be
            // painted.
            SetWillNotDraw(false);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<FooterControl, FooterViewModel> set)
        {
            // The background colour is bound by name, and BorderColor only takes effect on the
            // next OnDraw.
            set.Bind(this).For("BackgroundColor").To(vm => vm.FillColor);
            set.Bind(this).For(v => v.BorderColor).To(vm => vm.BorderColor);
            set.Bind(this).For(v => v.ButtonViewModelList).To(vm => vm.ButtonList);
            set.Bind(this).For(v => v.PaginatorViewModel).To(vm => vm.PaginatorViewModel);
            set.Bind(this).For("Visible").To(vm => vm.ShowView);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.UITestID);
        }

        /// <summary>
        /// Children are measured with an unspecified width so each takes its natural width, and
        /// with exactly the footer height so all fill the bar vertically.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = _defaultHeight;

            _pagination.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Unspecified), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            foreach (var button in _buttonViews)
            {
                button.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Unspecified), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            }

            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _pagination.LayoutCenter(this, null, ViewExtensions.LayoutAlignment.None);

            // With no list or an empty list no button is placed, but the pagination label above is
            // still centred.
            if (ButtonViewModelList == null || ButtonViewModelList.Count < 1)
            {
                return;
            }

            for (var i = 0; i < _buttonViews.Count; i++)
            {
                var buttonView = _buttonViews[i];
                //HACK, so we dont need to add custom button on empty screen cases.
                if (i >= ButtonViewModelList.Count)
                {
                    return;
                }

                // Worked example: a footer 1080 wide with 3 button views gives zones of 360 and a
                // half zone of 180, so the centred button at index 1 sits around x = 540.
                var zoneWidth = MeasuredWidth / _buttonViews.Count;
                var halfZoneWidth = zoneWidth / 2;

                // Left and Right ignore the zone and pin to the footer edges; Center and Default use
                // the zone centre.
                if (buttonView.HorizontalAlignment == Alignment.Left)
                {
                    buttonView.Layout(0, 0, buttonView.MeasuredWidth, buttonView.MeasuredHeight);
                }
                else if (buttonView.HorizontalAlignment == Alignment.Right)
                {
                    buttonView.Layout(MeasuredWidth - buttonView.MeasuredWidth, 0, MeasuredWidth, buttonView.MeasuredHeight);
                }
                else if (buttonView.HorizontalAlignment == Alignment.Center
                         || buttonView.HorizontalAlignment == Alignment.Default)
                {
                    // Continuing the example, a button 100 wide at index 1 gets left 490 and right
                    // 590. Integer halving drops a pixel for odd widths: width 101 still spans
                    // only 100.
                    var center = i * zoneWidth + halfZoneWidth;
                    var left = center - buttonView.MeasuredWidth / 2;
                    var right = center + buttonView.MeasuredWidth / 2;
                    buttonView.Layout(left, 0, right, buttonView.MeasuredHeight);
                }
            }
        }

        /// <summary>
        /// Draws a horizontal line across the top edge at y = 0, using a new Paint that is disposed
        /// after each draw.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            using (var borderPaint = new Paint())
            {
                PaintFactory.SetupBorderPaint(borderPaint, _borderHeight);
                borderPaint.Color = BorderColor;
                canvas.DrawLine(0, 0, Width, 0, borderPaint);
            }
        }

        /// <summary>
        /// Runs when ButtonViewModelList is set. It drops the old subscription first so the
        /// previous collection can no longer trigger rebuilds. It subscribes to the new list when
        /// that list is not null, then rebuilds right away.
        /// </summary>
        void ConfigureBindingAndEvents(ObservableCollection<ToolbarButtonViewModel> buttonList)
        {
            if (_buttonListListener != null)
            {
                _buttonListListener.Dispose();
                _buttonListListener = null;
            }

            if (buttonList != null)
            {
                // A weak subscription, so the collection does not keep this view alive.
                _buttonListListener = buttonList.WeakSubscribe(OnButtonsCollectionChanged);
            }

            BindButtonList();
        }

        /// <summary>
        /// Any kind of collection change (add, remove, move, reset) leads to a full rebuild, not an
        /// incremental update.
        /// </summary>
        void OnButtonsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BindButtonList();
        }

        /// <summary>
        /// Removes all existing button views, then creates one ButtonControl for each view model
        /// except paginator buttons, which the pagination label represents. Each new button gets
        /// the view model as its DataContext and copies its alignment for OnLayout.
        /// </summary>
        void BindButtonList()
        {
            var buttonList = ButtonViewModelList;

            RemoveButtons();
            if (buttonList == null)
            {
                return;
            }

            foreach (var button in buttonList.Where(x => x.ButtonType != ToolbarButtonType.PaginatorButton))
            {
                var buttonView = new ButtonControl(Context);
                AddView(buttonView);
                buttonView.DataContext = button;
                buttonView.HorizontalAlignment = button.HorizontalAlignment;
                _buttonViews.Add(buttonView);
            }
        }

        /// <summary>
        ///     used when a screen other than splash is shown
        /// </summary>
        void RemoveButtons()
        {
            foreach (var button in _buttonViews)
            {
                RemoveView(button);
                button.Dispose();
            }

            _buttonViews.Clear();
        }

        /// <summary>
        /// Expects a non-null list, since it reads Count straight away. Setting the field directly
        /// bypasses the property setter, so no collection subscription is made and BindButtonList
        /// does not run. Existing button views are not cleared first. Paginator buttons are not
        /// filtered out here, and HorizontalAlignment is not copied.
        /// </summary>
        public void AddButtonsFromSplashScreen(ObservableCollection<ToolbarButtonViewModel> buttonList)
        {
            _buttonList = buttonList;
            //buttons are added from splash screen xml view
            //add them to views collection so bindings are done
            for (var i = 0; i < ButtonViewModelList.Count; i++)
            {
                // No DataContext is set, so the values copied below are a one-time snapshot, and
                // later changes to the view model do not reach this button.
                var buttonView = new ButtonControl(Context);

                var button = ButtonViewModelList[i];
                buttonView.ImageSrc = button.Icon.IconName;
                buttonView.Label.Text = button.Label.Text.Text;
                buttonView.Label.SetTextStyle(button.Label.FontStyle);
                buttonView.NormalColor = button.NormalColor;
                buttonView.PressedColor = button.PressedColor;
                buttonView.DisabledColor = button.DisabledColor;
                buttonView.SetupPaddingOnChildrenViews();

                AddView(buttonView);

                _buttonViews.Add(buttonView);
            }
        }

        public ObservableCollection<ToolbarButtonViewModel> ButtonViewModelList
        {
            get => _buttonList;
            set => this.SetProperty(ref _buttonList, value, ConfigureBindingAndEvents);
        }

        /// <summary>
        /// Exposes the live internal list, not a copy.
        /// </summary>
        public List<ButtonControl> ButtonViews => _buttonViews;

        /// <summary>
        /// Only the setter does any work: the paginator's label view model becomes the DataContext
        /// of the pagination label, and it is null when the model is null.
        /// </summary>
        public PaginatorViewModel PaginatorViewModel
        {
            get => null;
            set => this.SetProperty(ref _paginatorViewModel, value,
                model => { _pagination.DataContext = model?.PaginatorLabel; });
        }

        public Color BorderColor { get; set; }
    }
}
