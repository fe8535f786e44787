namespace Gandalf.Classes
{
    /// <summary>
    /// Carries a prompt message and whether the user confirmed it.
    /// </summary>
    public class Confirmation
    {
        public string Message
        {
            get; private set;
        }

        public bool Confirmed
        {
            get;
            set;
        }

        public Confirmation(string message)
        {
            Message = message;
        }
    }
}
