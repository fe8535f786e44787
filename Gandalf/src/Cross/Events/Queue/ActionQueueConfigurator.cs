/*
 * Registers the single message type, FindMyHearingAidsRequestedMessage, that the shared
 * ActionQueue will buffer; messages of it stored before this runs are dropped.
 */
using Gandalf.Cross.Events;
using Gandalf.Cross.Events.Queue;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using CyveZo.App.Common;
using CyveZo.XPlatform.Ble.Contracts;

namespace Gandalf.Cross.Events.Queue
{
    public static class ActionQueueConfigurator
    {
        public static void Initialize()
        {
            ActionQueue.Instance.Init<FindMyHearingAidsRequestedMessage>();
        }
    }
}
