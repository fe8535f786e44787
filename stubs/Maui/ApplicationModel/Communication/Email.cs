// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.Communication.Email, keeping each message the app hands to the mail composer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        static readonly List<EmailMessage> composed = new List<EmailMessage>();

        /// <summary>The messages composed so far, oldest first.</summary>
        public static IReadOnlyList<EmailMessage> Composed { get { lock (composed) return composed.ToArray(); } }

        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            // Only records the message, unlike MAUI, which opens the device's mail composer.
            lock (composed) composed.Add(message);
            return Task.CompletedTask;
        }
    }
}
