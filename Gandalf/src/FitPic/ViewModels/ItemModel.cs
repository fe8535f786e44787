using Gandalf.FitPic.Models;
using MvvmCross.ViewModels;

namespace Gandalf.FitPic.ViewModels
{
    /// <summary>
    /// One photo of the FitPic comparison: its side and kind, and the fit info once it has been loaded.
    /// HasBeenLoaded and FitInfo raise PropertyChanged, so views can show the photo when it arrives.
    /// </summary>
    public class ItemModel : MvxNotifyPropertyChanged
    {
        private FitInfo _fitInfo;
        private bool _hasBeenLoaded;

        public ItemModel(HearingSide hearingSide, FitType fitType, bool isReference)
        {
            HearingSide = hearingSide;
            FitType = fitType;
            IsReference = isReference;
        }

        /// <summary>
        /// An item whose photo is still to be loaded.
        /// </summary>
        public static ItemModel BuildItemModelInLoadingState(HearingSide hearingSide, FitType fitType, bool isReference)
        {
            return new ItemModel(hearingSide, fitType, isReference) { HasBeenLoaded = false };
        }

        public HearingSide HearingSide { get; }

        public FitType FitType { get; }

        public bool IsReference { get; }

        public FitInfo FitInfo
        {
            get => _fitInfo;
            set => SetProperty(ref _fitInfo, value);
        }

        public bool HasBeenLoaded
        {
            get => _hasBeenLoaded;
            set => SetProperty(ref _hasBeenLoaded, value);
        }
    }
}
