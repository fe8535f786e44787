/*
 * Data holder for one cell: an image path, title and description label models, and an overridable
 * async command. All are freely settable and not validated.
 */
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;

namespace Gandalf.Classes
{
    public class ItemsViewCellModel
    {
        public string ImagePath
        {
            get; set;
        }

        public LabelViewModel Title
        {
            get; set;
        }

        public LabelViewModel Description
        {
            get; set;
        }

        public virtual MvxAsyncCommand Command
        {
            get; set;
        }
    }
}
