/*
 * One wizard step shown as an icon in the element colour; the icon cannot be replaced from
 * outside.
 */
using MvvmCross.ViewModels;
namespace Gandalf.ViewModels.Common
{
	public class WizardStepViewModel : MvxViewModel
	{
	    public WizardStepViewModel(string icon)
	    {
	        Icon = new IconViewModel
	        {
	            IconName = icon,
	            NormalColor = SharedThemeManager.LightTheme.Element
	        };
	    }

		public IconViewModel Icon { get; private set; }
	}
}
