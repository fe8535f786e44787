/*
 * Abstract base for pages that show an image and a title and are opened with TAInitArguments.
 * Subclasses fill both properties and must implement OnClose.
 */
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;
using System;

namespace Gandalf.ViewModels.OpenTok
{
    public abstract class BasicInfoPageViewModel : MvxViewModel<TAInitArguments>
    {
        private IconViewModel _image;
        public IconViewModel Image
        {
            get => _image;
            // Only subclasses can replace the image. The setter raises PropertyChanged on every
            // assignment, even when the same instance is assigned again, so bound views refresh.
            protected set
            {
                _image = value; 
                RaisePropertyChanged(() => Image);
            }
        }

        private LabelViewModel _title;
        public LabelViewModel Title
        {
            get => _title;
            protected set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public Guid ViewModelGuid { get; private set; }

        public abstract void OnClose();
    }
}
