/*
 * Base view model that adds a UITestID string, which raises change notification through
 * SetProperty when set.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels
{
    public abstract class GNViewModel : MvxViewModel
    {
        private string _uiTestID;
        public string UITestID
        {
            get { return _uiTestID; }
            set
            {
                SetProperty(ref _uiTestID, value);
            }
        }
   
    }
}
