/*
 * Base for view models whose colours follow a ColorStyle: each real change of the style calls
 * SetupColors, and Theme looks up the matching theme on every access.
 */
using Gandalf.Themes;
using MvvmCross.Commands;

namespace Gandalf.ViewModels.Common
{
    public abstract class ThemedMvxViewModel : GNViewModel
    {
        /// <summary>
        /// Starts Undefined; assigning Undefined again does not trigger SetupColors.
        /// </summary>
        private ColorStyles _colorStyle = ColorStyles.Undefined;

        public ColorStyles ColorStyle
        {
            get
            {
                return _colorStyle;
            }

            set
            {
                if (SetProperty(ref _colorStyle, value))
                {
                    SetupColors();
                }
            }
        }

        internal IAppTheme Theme => SharedThemeManager.GetTheme(ColorStyle);
        
        protected ThemedMvxViewModel()
        {

        }
        
        internal abstract void SetupColors();
    }
}
