/*
 * Describes an icon for a view: its name, display flags and the parameters of a frame animation,
 * each raising a change notification when set. Setting a new icon name also makes it the UITestID,
 * and color setup is left empty.
 */
using MvvmCross.Commands;

namespace Gandalf.ViewModels.Common
{
    public class IconViewModel : UISelectorViewModel
    {
        private string _iconName;
        public string IconName
        {
            get { return _iconName; }
            set
            {
                // SetProperty returns false for an equal name, so UITestID is only overwritten
                // when the icon actually changes.
                if(SetProperty(ref _iconName, value))
                {
                    UITestID = value;
                }
            }
        }

        private bool _isInderterminate = false;
        public bool IsIndeterminate
        {
            get { return _isInderterminate; }
            set { SetProperty(ref _isInderterminate, value); }
        }

        private bool _mirrored = false;
        public bool Mirrored
        {
            get { return _mirrored; }
            set { SetProperty(ref _mirrored, value); }
        }
        
        private bool _animated = false;
        public bool Animated
        {
            get { return _animated; }
            set { SetProperty(ref _animated, value); }
        }
        
        /// <summary>
        /// The base index, count, duration and flyback are kept as set; nothing here checks them
        /// against each other or against Animated.
        /// </summary>
        private int _animationImageBaseIndex;
        public int AnimationImageBaseIndex
        {
            get { return _animationImageBaseIndex; }
            set { SetProperty(ref _animationImageBaseIndex, value); }
        }

        private int _animationImageCount;
        public int AnimationImageCount
        {
            get { return _animationImageCount; }
            set { SetProperty(ref _animationImageCount, value); }
        }
        
        private float _animationDuration;
        public float AnimationDuration
        {
            get { return _animationDuration; }
            set { SetProperty(ref _animationDuration, value); }
        }
        
        private bool _animationFlyback;
        public bool AnimationFlyback
        {
            get { return _animationFlyback; }
            set { SetProperty(ref _animationFlyback, value); }
        }

        /// <summary>
        /// Empty, so the inherited color properties keep whatever values the base class or callers
        /// give them.
        /// </summary>
        internal override void SetupColors()
        {
            
        }
    }
}
