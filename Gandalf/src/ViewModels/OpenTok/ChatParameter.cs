/*
 * Carries earlier chat messages, the caller's name and two state-manager lookup arguments into the
 * chat view model's Prepare.
 */
using System;
using System.Collections.Generic;
using Gandalf.OpenTok.SignalProtocol;

namespace Gandalf.ViewModels.OpenTok
{
    public class ChatParameter
    {
        public List<ChatMessage> ChatMessages { get; set; }
        public String CallerName { get; set; }

        public TAInitArguments ChatViewModel { get; set; }
        public TAInitArguments LiveAssistanceViewModel { get; set; }
    }
}
