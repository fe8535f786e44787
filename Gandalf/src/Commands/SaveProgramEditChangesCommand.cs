using System;
using Gandalf.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.ErrorHandling;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Settings;

namespace Gandalf.Commands
{
    /// <summary>
    /// Command responsible for saving the changes made to the name of the program stored in settings and the selected Icon.
    /// The command will be able to execute only if the model has changes and is valid
    /// </summary>
    public class SaveProgramEditChangesCommand : AbstractCommand<EditProgramViewModel>
    {
        /// <inheritdoc />
        protected override bool CanExecuteImpl(EditProgramViewModel model)
        {
            return model != null && model.HasChanges() && model.IsValid();
        }

        /// <inheritdoc />
        protected override void ExecuteImpl(EditProgramViewModel model)
        {
            // The check is repeated here so a direct call cannot save an unchanged or invalid
            // model.
            if (!CanExecuteImpl(model))
            {
                return;
            }

            try
            {
                model.SaveChanges();
            }
            catch (Exception e)
            {
                // Save failures are logged as warnings and not rethrown, so the edit screen stays
                // usable.
                GetLogManager().PresentException(e, MessageLevel.Warning, (LogSource)105);
            }
        }

        private static LogManager GetLogManager()
        {
            var task = Singleton.Get<LogManager>();
            // This blocks the calling thread until the singleton task completes.
            task.Wait();
            return task.Result;
        }
    }
}
