/*
 * Shows one or two center cards side by side in a custom Android ViewGroup, driven by an
 * observable collection of card view models. Assigning CenterCards replaces a weak subscription to
 * the collection. Every change to the collection, and every new collection, runs
 * UpdateCenterCards, which gives the first two items to the cards as data contexts, toggles the
 * backgrounds and the divider, then requests layout. OnMeasure and OnLayout split the width evenly
 * by item count and show the second card and a centered divider only for two or more items.
 */
using Android.Content;
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Gandalf.Droid.Areas.Home.Cards.SmartButtons;
using Gandalf.ViewModels.Home.Cards;
using MvvmCross.Binding.Attributes;
using MvvmCross.WeakSubscription;
using ViewExtensions = Gandalf.Droid.Extensions.ViewExtensions;
using Android.Util;
using static Android.Views.ViewGroup;
using Android.Graphics.Drawables;

namespace Gandalf.Droid.Areas.Home.Cards.CardCenter;

public class CenterCardLayout : ViewGroup, MvvmCross.Binding.BindingContext.IMvxBindingContextOwner
{
    /// <summary>
    /// The first card always shows item 0 and the second card item 1; any items after those have no
    /// view.
    /// </summary>
    private CenterCardView _centerCard1;
    private CenterCardView _centerCard2;
    /// <summary>
    /// Background views come from the caller and are handed to the cards. UpdateCenterCards shows
    /// or hides both of them together.
    /// </summary>
    private View _cardBackground1;
    private View _cardBackground2;

    private View _divider;
    /// <summary>
    /// Pixel width of 1 dp, truncated to an int, so a density of 2.625 gives 2 px.
    /// </summary>
    private int _dividerWith;

    private MvxNotifyCollectionChangedEventSubscription centerCardsListener;
    private ObservableCollection<CenterCardViewModel> centerCards = new ObservableCollection<CenterCardViewModel>();

    public CenterCardLayout(Context context, View cardBackground1, View cardBackground2)
        : base(context)
    {
        _cardBackground1 = cardBackground1;
        _cardBackground2 = cardBackground2;

        _centerCard1 = this.InitAndAdd<CenterCardView>();
        _centerCard1.AddCardBackground(_cardBackground1);

        _centerCard2 = this.InitAndAdd<CenterCardView>();
        _centerCard2.AddCardBackground(_cardBackground2);

        _dividerWith = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);
        var color = Color.White;
        // An alpha of 51 out of 255 makes the divider white at about 20% opacity.
        color.A = 51;
        _divider = this.InitAndAdd<View>();
        _divider.SetBackgroundColor(color);

        // Lets the children draw outside this view's bounds.
        ClipChildren = false;
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        var maxHeight = MeasureSpec.GetSize(heightMeasureSpec);
        var maxWidth = MeasureSpec.GetSize(widthMeasureSpec);

        // With no collection, no child is measured and this view takes the full size it is
        // offered.
        if (ChildCount == 0 || CenterCards == null)
        {
            SetMeasuredDimension(maxWidth, maxHeight);
            return;
        }

        // Integer split of the width, so 1080 px with two items gives 540 px per card and one item
        // gives 1080 px.
        var centerCardWidth = CenterCards.Count() > 0 ? maxWidth / CenterCards.Count() : 0;

        _centerCard1.MeasureWithSpec(centerCardWidth, MeasureSpecMode.Exactly, maxHeight, MeasureSpecMode.Exactly);
        if (CenterCards.Count() > 1)
        {
            _centerCard2.MeasureWithSpec(centerCardWidth, MeasureSpecMode.Exactly, maxHeight, MeasureSpecMode.Exactly);

            _divider.Measure(MeasureSpec.MakeMeasureSpec(_dividerWith, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(maxHeight, MeasureSpecMode.Exactly));
        }

        SetMeasuredDimension(maxWidth, maxHeight);
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
        if (ChildCount > 0)
        {
            if (CenterCards != null)
            {
                // Uses the width this view was actually given rather than the measure spec.
                var centerCardWidth = CenterCards.Count() > 0 ? Width / CenterCards.Count() : 0;
                if (CenterCards.Count() > 1)
                {
                    // Cards are placed in this view's own coordinates, from x = 0 and y = 0.
                    _centerCard1.Layout(0, 0, centerCardWidth, b - t);
                    // The second card starts at the first card's right edge, so the two cards tile
                    // the width.
                    _centerCard2.Layout(_centerCard1.Right, 0, _centerCard1.Right + centerCardWidth, b - t);
                    _centerCard2.Visibility = Android.Views.ViewStates.Visible;

                    // Centers the divider on the midpoint, so a width of 1080 with a 2 px divider
                    // spans 539 to 541.
                    _divider.Layout(Width / 2 - _divider.MeasuredWidth / 2, 0, Width / 2 + _divider.MeasuredWidth / 2, b - t);
                }
                else
                {
                    _centerCard1.Layout(0, 0, centerCardWidth, b - t);
                    _centerCard2.Visibility = Android.Views.ViewStates.Invisible;

                    // A zero-size layout collapses the divider.
                    _divider.Layout(0, 0, 0, 0);
                }
            }
            else
            {
                // With no collection, the first card fills the whole view.
                _centerCard1.Layout(0, 0, Width, b - t);
                _centerCard2.Visibility = Android.Views.ViewStates.Invisible;

                _divider.Layout(0, 0, 0, 0);
            }
        }
    }

    public ObservableCollection<CenterCardViewModel> CenterCards
    {
        get
        {
            return centerCards;
        }

        set
        {
            // Compares references, so assigning the same collection again does nothing.
            if (centerCards != value)
            {
                // Drops the old subscription so that changes to the previous collection no longer
                // update this view.
                centerCardsListener?.Dispose();
                centerCardsListener = null;

                centerCards = value;

                if (value != null)
                {
                    // A weak subscription, so the collection's event does not keep this view
                    // alive.
                    centerCardsListener = value.WeakSubscribe(CenterCardCollectionChanged);
                }

                UpdateCenterCards();
            }
        }
    }

    private void CenterCardCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateCenterCards();
    }

    private void UpdateCenterCards()
    {
        // A null collection and an empty one are handled alike, but the backgrounds keep their
        // last visibility in that case.
        if (centerCards != null && centerCards.Count > 0)
        {
            _centerCard1.DataContext = centerCards[0];

            if (centerCards.Count > 1)
            {
                _cardBackground1.Visibility = _cardBackground2.Visibility = Android.Views.ViewStates.Visible;

                _centerCard2.DataContext = centerCards[1];
                _divider.Visibility = Android.Views.ViewStates.Visible;
            }
            else if (_centerCard2 != null)
            {
                _cardBackground1.Visibility = _cardBackground2.Visibility = Android.Views.ViewStates.Invisible;

                _centerCard2.DataContext = null;
                _divider.Visibility = Android.Views.ViewStates.Invisible;
            }
        }
        else
        {
            _centerCard1.DataContext = null;
            _centerCard2.DataContext = null;
            _divider.Visibility = Android.Views.ViewStates.Invisible;
        }

        // Measure and layout have to run again so the width is split for the new item count.
        RequestLayout();
    }

    public SmartButtonsContainer SmartButtonsContainer
    {
        set
        {
            // Both cards share one container.
            _centerCard1.SmartButtonsContainer = value;
            _centerCard2.SmartButtonsContainer = value;
        }
    }

    public IMvxBindingContext BindingContext { get; set; }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            BindingContext.ClearAllBindings();
        }

        base.Dispose(disposing);
    }

    [MvxSetToNullAfterBinding]
    public virtual object DataContext
    {
        get { return BindingContext.DataContext; }
        set { BindingContext.DataContext = value; }
    }
}
