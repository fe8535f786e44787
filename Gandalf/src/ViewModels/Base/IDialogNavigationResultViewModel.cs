using System.Threading.Tasks;

namespace Gandalf.ViewModels.Base
{
    /// <summary>
    /// A dialog that answers, after it was navigated to, with the result the user chose.
    /// </summary>
    public interface IDialogNavigationResultViewModel
    {
        Task<bool> GetLastNavigationResult();
    }
}
