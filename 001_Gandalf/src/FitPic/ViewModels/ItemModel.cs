using Gandalf.FitPic.Models;
using MvvmCross.ViewModels;

namespace Gandalf.FitPic.ViewModels
{
    /// <summary>
    /// One fit photo entry of a FitPic list: the ear side, which fit it shows, and its image once
    /// loaded. HasBeenLoaded turns true after FitInfo is set.
    /// </summary>
    public class ItemModel : MvxNotifyPropertyChanged
    {
        private FitInfo _fitInfo;
        private bool _hasBeenLoaded;

        public HearingSide HearingSide { get; private set; }

        public FitType FitType { get; private set; }

        public bool IsReference { get; private set; }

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

        /// <summary>
        /// An entry whose photo is still to be loaded.
        /// </summary>
        public static ItemModel BuildItemModelInLoadingState(HearingSide hearingSide, FitType fitType, bool isReference)
        {
            return new ItemModel
            {
                HearingSide = hearingSide,
                FitType = fitType,
                IsReference = isReference,
                HasBeenLoaded = false
            };
        }
    }
}
