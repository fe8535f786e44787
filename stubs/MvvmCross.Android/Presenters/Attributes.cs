// Stand-in for MvvmCross: Android presentation attributes (how the view of a view model is shown).
using System;
using MvvmCross.Presenters.Attributes;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// How the back stack is handled when a fragment is shown: Inclusive pops up to and including
    /// the named entry (see PopBackStackImmediateName); DirectlyParentView pops nothing: the
    /// fragment goes over the view it was shown from, so popping it returns directly to that
    /// parent view; To_Parent pops the whole back stack of the host first, so back returns to the
    /// host's first view.
    /// </summary>
    public enum MvxPopBackStack
    {
        None = 0,
        Inclusive = 1,
        DirectlyParentView = 2,
        To_Parent = 3
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
        public object Extras { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public const int DefaultFragmentContentId = global::Android.Resource.Id.Content;

        public MvxFragmentPresentationAttribute(
            Type activityHostViewModelType = null,
            int fragmentContentId = DefaultFragmentContentId,
            bool addToBackStack = false,
            int enterAnimation = int.MinValue,
            int exitAnimation = int.MinValue,
            int popEnterAnimation = int.MinValue,
            int popExitAnimation = int.MinValue,
            int transitionStyle = int.MinValue,
            Type fragmentHostViewType = null,
            bool isCacheableFragment = false,
            string tag = null,
            string popBackStackImmediateName = "",
            MvxPopBackStack popBackStackImmediateFlag = MvxPopBackStack.Inclusive,
            bool addFragment = false,
            MvxPopBackStack popBackstackJump = MvxPopBackStack.None)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
            EnterAnimation = enterAnimation;
            ExitAnimation = exitAnimation;
            PopEnterAnimation = popEnterAnimation;
            PopExitAnimation = popExitAnimation;
            TransitionStyle = transitionStyle;
            FragmentHostViewType = fragmentHostViewType;
            IsCacheableFragment = isCacheableFragment;
            Tag = tag;
            PopBackStackImmediateName = popBackStackImmediateName;
            PopBackStackImmediateFlag = popBackStackImmediateFlag;
            AddFragment = addFragment;
            PopBackStackType = popBackstackJump;
        }

        /// <summary>The view model of the activity that hosts the fragment; null hosts it in the current activity.</summary>
        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; }
        public bool AddToBackStack { get; set; }
        public int EnterAnimation { get; set; }
        public int ExitAnimation { get; set; }
        public int PopEnterAnimation { get; set; }
        public int PopExitAnimation { get; set; }
        public int TransitionStyle { get; set; }
        public Type FragmentHostViewType { get; set; }
        public bool IsCacheableFragment { get; set; }
        public string Tag { get; set; }
        public string PopBackStackImmediateName { get; set; }
        public MvxPopBackStack PopBackStackImmediateFlag { get; set; }
        public bool AddFragment { get; set; }
        public MvxPopBackStack PopBackStackType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public MvxDialogFragmentPresentationAttribute(bool cancelable = true, string tag = null)
            : base(tag: tag)
        {
            Cancelable = cancelable;
        }

        public bool Cancelable { get; set; }
    }
}
