/*
 * Draws hearing aid annotations as markers on a Google map and keeps them in step with a bound
 * observable collection. Setting Annotations drops the old markers, hooks the new collection's
 * change events and adds one marker per item. It then gives every marker icon the width of the
 * widest item, so all icons match. _markerMappingList pairs each map marker with its annotation;
 * marker clicks and map clicks use it to move the single IsSelected flag, redraw the affected
 * icons and show or hide the address. Map changes are posted to the main thread, so the list and
 * the markers can change after the calling method has returned.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.ViewControls.MapControl;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Finder;
using Java.Util.Concurrent;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using CyveZo.App.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Gandalf.Droid.Areas.Personal.Finder
{
    public class FinderMapView : MapControl, IMvxBindingContextOwner
    {
        /// <summary>
        /// Shared icon width in pixels. It stays null until SetMarkerStaticSize runs; after that,
        /// GetHiMarker uses it instead of each drawable's own width.
        /// </summary>
        private int? _fixedDrawableWidth;
        private MarkerOptions _markerOptions;
        private ObservableCollection<HiAnnotationModel> _annotations;

        /// <summary>
        /// Marker-to-annotation pairs. Entries are added and removed only inside main-thread
        /// callbacks, and every lookup by marker Id or by IsSelected goes through this list.
        /// </summary>
        private readonly List<FinderMarkerMapperModel> _markerMappingList = new List<FinderMarkerMapperModel>();

        public FinderMapView(Context context) : base(context)
        {
            Initialize();
        }

        public FinderMapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FinderMapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        /// <summary>
        /// The binding context must exist before DelayBind is called, and its callback runs once a
        /// data context is set. Only then is the segmented control bound and the address label
        /// styled from the view model.
        /// </summary>
        void Initialize()
        {
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FinderMapView, FinderMapViewModel>();

                set.Bind(_graphicsSegmentedControl).To(vm => vm.LocationSegmentedViewModel);

                set.Apply();

                _locationAddress.SetTextStyle(ViewModel.LocationAddressLabelModel.FontStyle);
            });
        }

        /// <summary>
        /// Each handler is removed before it is added, so a second map-ready call does not attach
        /// it twice.
        /// </summary>
        protected override void OnMapReady()
        {
            base.OnMapReady();

            _googleMap.UiSettings.MyLocationButtonEnabled = true;
            _googleMap.MyLocationEnabled = true;
            // ApplyDimension converts dp to pixels: at a density of 2.0 the top padding is 96 px
            // and the right padding is 32 px.
            _googleMap.SetPadding(0, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Context.Resources.DisplayMetrics), (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, Context.Resources.DisplayMetrics), 0);
            _googleMap.MarkerClick -= OnHiMarkerClicked;
            _googleMap.MarkerClick += OnHiMarkerClicked;
            _googleMap.MapClick -= OnMapClik;
            _googleMap.MapClick += OnMapClik;
            _googleMap.MyLocationChange -= OnMyLocationChanged;
            _googleMap.MyLocationChange += OnMyLocationChanged;
        }

        public void AddHearingAidAnnotation(HiAnnotationModel annotation)
        {
            // With no ready map nothing is added, so annotations that arrive before OnMapReady get
            // no marker from this call.
            if (_googleMap == null)
                return;

            _markerOptions = new MarkerOptions();
            _markerOptions.SetPosition(new LatLng(annotation.Location.Latitude, annotation.Location.Longitude));
            // Puts the bottom centre of the icon on the location. No icon is set here;
            // SetMarkerStaticSize assigns it afterwards.
            _markerOptions.Anchor(0.5f, 1.0f);

            // Copied to a local so the queued lambda adds this call's options, even if another
            // call replaces the field before the lambda runs.
            var markerOptions = _markerOptions;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var marker = _googleMap.AddMarker(markerOptions);
                _markerMappingList.Add(new FinderMarkerMapperModel()
                {
                    Marker = marker,
                    HiModel = annotation
                });
            });
        }

        /// <summary>
        /// Removing entries from the list while enumerating it would throw, so the loop runs over a
        /// copy taken when the call is made.
        /// </summary>
        public void ClearHearingAidAnnotations()
        {
            var tmpList = _markerMappingList.ToList();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach (var markerObject in tmpList)
                {
                    // A marker whose Java handle is gone is not removed from the map, but its
                    // entry is still dropped from the list.
                    if (markerObject.Marker != null && markerObject.Marker.Handle != IntPtr.Zero)
                    {
                        markerObject.Marker.Remove();
                    }
                    _markerMappingList.Remove(markerObject);
                }
            });
        }

        /// <summary>
        /// Renders the annotation into an ARGB bitmap. The width is the shared fixed width when one
        /// is set, otherwise the drawable's own width; the height is always the drawable's height.
        /// </summary>
        private BitmapDescriptor GetHiMarker(HiAnnotationModel annotation)
        {
            var drawable = new FinderHiDrawable(Context);

            BindHiDrawableToSource(drawable, annotation);

            var bitmap = Bitmap.CreateBitmap(_fixedDrawableWidth ?? drawable.PossibleWidth(), drawable.PossibleHeight(), Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            drawable.SetBounds(0, 0, bitmap.Width, bitmap.Height);
            drawable.Draw(canvas);

            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }

        private void BindHiDrawableToSource(FinderHiDrawable finderHiDrawable, HiAnnotationModel annotation)
        {
            // Any value other than true picks the normal colour set.
            if (annotation.IsSelected == true)
            {
                finderHiDrawable.BorderColor = annotation.SelectedBorderColor.ToDroidColor();
                finderHiDrawable.BackgroundColor = annotation.SelectedBackgroundColor.ToDroidColor();
                finderHiDrawable.IconTextColor = annotation.SelectedIconTextColor.ToDroidColor();
            }
            else
            {
                finderHiDrawable.BorderColor = annotation.BorderColor.ToDroidColor();
                finderHiDrawable.BackgroundColor = annotation.BackgroundColor.ToDroidColor();
                finderHiDrawable.IconTextColor = annotation.IconTextColor.ToDroidColor();
            }
            finderHiDrawable.Text = annotation.Title.Text;
            finderHiDrawable.TextFontStyle = annotation.TitleFontStyle;
            finderHiDrawable.IconResId = DrawableHelper.GetDrawableId(annotation.Icon);
        }

        /// <summary>
        /// Runs only once: the handler unsubscribes itself on the first location fix, so only that
        /// first fix moves the camera.
        /// </summary>
        void OnMyLocationChanged(object sender, GoogleMap.MyLocationChangeEventArgs e)
        {
            _googleMap.MyLocationChange -= OnMyLocationChanged;

            UpdateMapsCameraPosition(new LatLng(e.Location.Latitude, e.Location.Longitude));
        }

        /// <summary>
        /// A tap on empty map clears the current selection. The flag is reset at once, while the
        /// icon redraw and hiding the address wait for the main thread.
        /// </summary>
        void OnMapClik(object sender, GoogleMap.MapClickEventArgs e)
        {
            var currentSelected = _markerMappingList.FirstOrDefault(x => x.HiModel != null && x.HiModel.IsSelected == true);

            if (currentSelected == null)
                return;

            currentSelected.HiModel.IsSelected = false;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                currentSelected.Marker.SetIcon(GetHiMarker(currentSelected.HiModel));
                HideAddress();
            });
        }

        void OnHiMarkerClicked(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // The tapped marker is looked up by its Id.
            var currentSelected = _markerMappingList.FirstOrDefault(x => x.Marker.Id == e.Marker.Id);

            // A tap on a marker that is not in the list, or on the one already selected, changes
            // nothing.
            if (currentSelected?.HiModel == null || currentSelected.HiModel.IsSelected == true)
                return;

            // Only one annotation can be selected, so the previous one is cleared before the
            // tapped one is set.
            var previousSelected = _markerMappingList.FirstOrDefault(x => x.HiModel != null && x.HiModel.IsSelected == true);
            if (previousSelected != null)
                previousSelected.HiModel.IsSelected = false;

            currentSelected.HiModel.IsSelected = true;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                previousSelected?.Marker.SetIcon(GetHiMarker(previousSelected.HiModel));
                e.Marker.SetIcon(GetHiMarker(currentSelected.HiModel));

                // PressedMarkerData is set before ShowAddress reads ReadableNewTimeString, so the
                // view model already holds the tapped annotation at that point. The camera then
                // zooms to level 16, centred on the marker.
                ViewModel.PressedMarkerData = currentSelected.HiModel;

                ShowAddress(e.Marker.Position, ViewModel.ReadableNewTimeString);

                _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(e.Marker.Position, 16.0f));
            });
        }

        /// <summary>
        /// Only Reset and Add are handled; Remove, Replace and Move events leave the markers as
        /// they are. After an add the shared width is recomputed because a new item may be wider:
        /// widths of 120 and 150 px give every icon 150 px.
        /// </summary>
        void OnColletionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearHearingAidAnnotations();
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                e.NewItems.OfType<HiAnnotationModel>().ForEach(AddHearingAidAnnotation);

                SetMarkerStaticSize();
            }

            return;
        }


        /// <summary>
        /// The old collection is unhooked and its markers cleared before the new one is hooked, so
        /// no marker or handler outlives a swap. A null value leaves the map empty.
        /// </summary>
        public ObservableCollection<HiAnnotationModel> Annotations
        {
            get => _annotations;
            set
            {
                if (_annotations != null)
                {
                    _annotations.CollectionChanged -= OnColletionChanged;
                }
                ClearHearingAidAnnotations();
                _annotations = value;
                if (_annotations != null)
                {
                    _annotations.CollectionChanged += OnColletionChanged;
                    _annotations.ForEach(AddHearingAidAnnotation);
                    SetMarkerStaticSize();
                }
            }
        }

        /// <summary>
        /// Builds a throwaway drawable for each annotation, styled as it will be drawn, to measure
        /// its width. A null or empty collection gives 0.
        /// </summary>
        private int GetMaximumWidth()
        {
            int maxWidth = 0;

            if (_annotations == null)
                return maxWidth;

            foreach (var item in _annotations)
            {
                var drawable = new FinderHiDrawable(Context);
                BindHiDrawableToSource(drawable, item);

                maxWidth = Math.Max(drawable.PossibleWidth(), maxWidth);
            }

            return maxWidth;
        }

        /// <summary>
        /// Icons are set here rather than when markers are added. The redraw goes through the main
        /// thread after the adds from the same caller, so those markers exist when it runs.
        /// </summary>
        private void SetMarkerStaticSize()
        {
            _fixedDrawableWidth = GetMaximumWidth();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach(var mapper in _markerMappingList)
                {
                    mapper.Marker.SetIcon(GetHiMarker(mapper.HiModel));
                }
            });
        }

        #region BindingContext

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Event handlers and the collection subscription are removed only when a map exists.
        /// Bindings are cleared only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_googleMap != null)
            {
                _googleMap.MarkerClick -= OnHiMarkerClicked;
                _googleMap.MapClick -= OnMapClik;
                _googleMap.MyLocationChange -= OnMyLocationChanged;

                if (_annotations != null)
                {
                    _annotations.CollectionChanged -= OnColletionChanged;
                }

                ClearHearingAidAnnotations();
            }

            if (disposing)
            {
                this.BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The getter tolerates a missing binding context; the setter does not.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext?.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// Null when DataContext is not a FinderMapViewModel, because the as-cast does not throw.
        /// </summary>
        protected FinderMapViewModel ViewModel => DataContext as FinderMapViewModel;

        #endregion BindingContext
    }

    /// <summary>
    /// Links a map marker to the annotation it shows, so the click handlers can go from one to the
    /// other.
    /// </summary>
    public class FinderMarkerMapperModel
    {
        public Marker Marker { get; set; }
        public HiAnnotationModel HiModel { get; set; }
    }
}
