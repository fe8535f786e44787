using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using CyveZo.App.Model;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.FitPic;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.Models;
using Gandalf.FitPic.ViewModels;
using Gandalf.FitPic.ViewModels.FaceDetection;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class FitPicTests
    {
        private readonly FenreVioPicManager fitPic = Mvx.IoCProvider.Resolve<FenreVioPicManager>();

        /// <summary>
        /// Outside demo mode, with the instruments paired, the professional activates the fit guide
        /// from More: the legal and intro pages lead to face detection, which waits for a face
        /// (the camera gives no frames). With both ears captured, the review page saves the photos
        /// as each ear's reference; the guide is then reviewed and deactivated from More.
        /// </summary>
        [Fact]
        public void TheProfessionalTakesReviewsAndDeactivatesTheReferencePhotosOfEachEar()
        {
            using var paired = new PairedDemoInstruments();
            var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
            Screen.Tap(main.BottomMenu.MoreTab);
            try
            {
                Screen.TapMenuItem<Gandalf.Droid.Areas.More.MoreFragment>(main, "FitPicMoreActivateFitPicMenuItemTitle");
                var legal = Page<FitPicHCPLegalInfoViewModel>();
                Assert.True(RunningApp.PumpUntil(() => ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.Last().View is View page
                    && page.Height == page.RootView.Height), "the legal page does not fill the screen");
                Tap(legal.PrimaryAction);
                var intro = Page<FitPicHCPIntroViewModel>();
                var introPage = ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.Last().View;
                Assert.True(RunningApp.PumpUntil(() => intro.Steps.All(step => Find(introPage, v => v is LabelControl text && text.DataContext == step.Text)?.Height > 0)), "an intro step's text has no height");
                Tap(intro.PrimaryAction);
                var detection = Page<FitPicHCPFaceDetectionViewModel>();
                Assert.Contains("FitPicFaceDetectionDialogNoFace", Texts());
                Assert.Equal(CaptureState.Framing, detection.CaptureState);

                // Each ear's photo taken (as the ear detection saves it), the page moves on to the review.
                Capture(detection);
                _ = detection.TransitionToNextPage();
                Tap(Loaded(Page<FitPicReferenceViewModel>()).PrimaryAction);
                Tap(Page<FitPicOutroViewModel>().PrimaryAction);
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == main));
                Assert.True(fitPic.HasReferencePhoto(HearingInstrumentSide.Left) && fitPic.HasReferencePhoto(HearingInstrumentSide.Right));
                Assert.Equal(Photo(HearingInstrumentSide.Right), fitPic.LoadFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFit).ImageData);

                // Reviewed from More: the review shows each ear's reference.
                Screen.TapMenuItem<Gandalf.Droid.Areas.More.MoreFragment>(main, "FitPicMoreFitPicMenuItemTitle");
                Tap(Dialog(main, "FitPicMoreReviewPhotosButtonTitle"));
                var review = Loaded(Page<FitPicReferenceViewModel>());
                Assert.Equal(Photo(HearingInstrumentSide.Left), review.Items.Single(i => i.HearingSide == HearingSide.Left).FitInfo.ImageData);
                Tap(review.PrimaryAction);
                Tap(Page<FitPicOutroViewModel>().PrimaryAction);
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == main));

                // Deactivated from More: no reference is left and the guide can be activated again.
                Screen.TapMenuItem<Gandalf.Droid.Areas.More.MoreFragment>(main, "FitPicMoreFitPicMenuItemTitle");
                Tap(Dialog(main, "FitPicMoreDeactivateFitGuideButtonTitle"));
                Assert.True(RunningApp.PumpUntil(() => Dialog(main) == null));
                Assert.False(fitPic.HasReferencePhoto(HearingInstrumentSide.Left) || fitPic.HasReferencePhoto(HearingInstrumentSide.Right));
                Assert.NotNull(Screen.MenuItem<Gandalf.Droid.Areas.More.MoreFragment>(main, "FitPicMoreActivateFitPicMenuItemTitle"));
            }
            finally
            {
                fitPic.DeactivateFitGuide();
                Screen.Tap(main.BottomMenu.HomeTab);
            }
        }

        /// <summary>
        /// With the professional's reference photos of each ear in place, the patient opens the fit
        /// guide from Personal: the intro, the video guide and face detection, which waits for a
        /// face; with both ears captured, the comparison puts each ear's photo beside its reference
        /// and opens the insertion guide, which returns to it; leaving ends on the main screen.
        /// </summary>
        [Fact]
        public void WithReferencePhotosInPlaceThePatientComparesTheFitAndFollowsTheInsertionGuide()
        {
            using var paired = new PairedDemoInstruments();
            var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
            foreach (var side in new[] { HearingInstrumentSide.Left, HearingInstrumentSide.Right })
                fitPic.SaveFitInfo(side, FitType.ReferenceFit, Fit(side));
            try
            {
                Screen.Tap(main.BottomMenu.PersonalTab);
                Screen.TapMenuItem<Gandalf.Droid.Areas.Personal.PersonalFragment>(main, "FitPicPersonalFitPicMenuItemTitle");
                var intro = Page<FitPicPatientIntroViewModel>();
                var introPage = ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.Last().View;
                Assert.True(RunningApp.PumpUntil(() => intro.Steps.All(step => Find(introPage, v => v is LabelControl text && text.DataContext == step.Text)?.Parent is ViewGroup row
                    && row.GetChildAt(0) is Android.Widget.ImageView icon && icon.Width > 0 && icon.Height > 0)), "an intro step shows no icon");
                Tap(intro.PrimaryAction);
                Tap(Page<FitPicVideoGuideViewModel>().PrimaryAction);
                var detection = Page<FitPicPatientFaceDetectionViewModel>();
                Assert.Contains("FitPicFaceDetectionDialogNoFace", Texts());
                Assert.Equal(CaptureState.Framing, detection.CaptureState);

                // Each ear's photo taken, the comparison shows it beside the reference.
                Capture(detection);
                _ = detection.TransitionToNextPage();
                var comparison = Loaded(Page<FitPicComparisonViewModel>());
                Assert.Subset(Texts().ToHashSet(), new[] { "FitPicComparisonCurrentFit", "FitPicComparisonReferenceFit" }.ToHashSet());
                Assert.Equal(new[] { FitType.CurrentFit, FitType.ReferenceFit, FitType.CurrentFit, FitType.ReferenceFit }, comparison.Items.Select(i => i.FitType));
                Assert.All(comparison.Items, i => Assert.Equal(Photo(i.HearingSide == HearingSide.Left ? HearingInstrumentSide.Left : HearingInstrumentSide.Right), i.FitInfo.ImageData));

                // The insertion guide's four pages, then back to the comparison, and out.
                Tap(comparison.SecondaryAction);
                var guide = Page<FitPicInsertionGuideViewModel>();
                for (var page = 1; page < 4; page++)
                    Tap(guide.PrimaryAction);
                Assert.Subset(Texts().ToHashSet(), new[] { "FitPicGuideScreen4", "ProgOverviewButtonDone" }.ToHashSet());
                var guidePage = ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.Last().View;
                Assert.True(RunningApp.PumpUntil(() => Find(guidePage, v => v is FFImageLoading.Cross.MvxCachedImageView dots && dots.ImagePath == "fit_pic_pagination_4" && dots.Drawable?.IntrinsicWidth > 0) != null), "the guide's page dots have no picture with a size");
                Tap(guide.PrimaryAction);
                Tap(Page<FitPicComparisonViewModel>().PrimaryAction);
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == main));
            }
            finally
            {
                fitPic.DeactivateFitGuide();
                Screen.Tap(main.BottomMenu.HomeTab);
            }
        }

        /// <summary>A photo for each ear, saved as the ear detection saves what it captured.</summary>
        private void Capture(FitPicFaceDetectionViewModel detection)
        {
            foreach (var side in new[] { HearingInstrumentSide.Left, HearingInstrumentSide.Right })
            {
                fitPic.SaveFitInfo(side, detection.FitType, Fit(side));
            }
        }

        /// <summary>An ear's photo as the ear detection keeps it: the image and where the ear is.</summary>
        private static FitInfo Fit(HearingInstrumentSide side) =>
            new FitInfo(Photo(side), new Size(64, 48), new EarDetectionResult(new RectangleF(0.4f, 0.3f, 0.2f, 0.3f), 0.9));

        /// <summary>A 64x48 PNG's header, one per ear.</summary>
        private static byte[] Photo(HearingInstrumentSide side) =>
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 48, 8, 2, 0, 0, (byte)side };

        private static T Loaded<T>(T page) where T : BaseFitPicComparisonViewModel
        {
            Assert.True(RunningApp.PumpUntil(() => page.Items.All(i => i.HasBeenLoaded && i.FitInfo != null)));
            return page;
        }

        /// <summary>The texts the shown page displays.</summary>
        private static System.Collections.Generic.List<string> Texts()
        {
            var texts = new System.Collections.Generic.List<string>();
            void Walk(View view)
            {
                if (view.Visibility != ViewStates.Visible)
                    return;
                if (view is Android.Widget.TextView text)
                    texts.Add(text.Text);
                for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
                    Walk(group.GetChildAt(i));
            }
            Walk(((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.Last().View);
            return texts;
        }

        private static object Shown() =>
            (ActivityThread.Activities.LastOrDefault() as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager.Fragments.OfType<IMvxView>().LastOrDefault()?.ViewModel;

        private static T Page<T>() where T : class =>
            RunningApp.PumpUntil(() => Shown() is T) ? (T)Shown() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name}, but {Shown()}");

        private static DialogViewModel Dialog(Activity activity) =>
            ((AndroidX.Fragment.App.FragmentActivity)activity).SupportFragmentManager.Fragments.OfType<IMvxView>().Select(f => f.ViewModel).OfType<DialogViewModel>().LastOrDefault();

        /// <summary>The shown dialog's button.</summary>
        private static ButtonViewModel Dialog(Activity activity, string uiTestId)
        {
            Assert.True(RunningApp.PumpUntil(() => Dialog(activity) != null));
            return Dialog(activity).Buttons.Single(b => b.Label.Text.UITestID == uiTestId);
        }

        /// <summary>Taps the page's button that shows the given button view model.</summary>
        private static void Tap(ButtonViewModel button)
        {
            var page = ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.Last();
            Screen.Tap(Find(page.View, v => v is ButtonControl control && control.DataContext == button));
        }

        private static View Find(View view, Func<View, bool> match)
        {
            if (match(view))
                return view;
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                if (Find(group.GetChildAt(i), match) is View found)
                    return found;
            }
            return null;
        }
    }
}
