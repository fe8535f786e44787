/*
 * Implementers can show an exception, or a titled message at a given MessageLevel, asynchronously.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Common.ErrorHandling;

namespace Gandalf
{
    public interface IMessagePresentingViewModel
    {
        Task PresentErrorAsync(Exception ex);

        Task PresentMessageAsync(MessageLevel level, string title, string message);
    }
}
