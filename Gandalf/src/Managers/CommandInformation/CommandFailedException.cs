using System;
using Gandalf.Classes;

namespace Gandalf.Managers.CommandInformation
{
    /// <summary>
    /// A command did not succeed; Text is what the user is told.
    /// </summary>
    public class CommandFailedException : Exception
    {
        public CommandFailedException(StringsIds text) : base(text?.Text)
        {
            Text = text;
        }

        public StringsIds Text { get; }
    }
}
