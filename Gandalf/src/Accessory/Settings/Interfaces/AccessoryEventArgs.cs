/*
 * Event data for AccessoryFound: it carries the flow parameter built for the found accessory,
 * stored without a null check.
 */
using System;
using Gandalf.Accessory.Settings.Page.Base;

namespace Gandalf.Accessory.Settings.Interfaces
{
    public class AccessoryEventArgs : EventArgs
    {
        public AccessoryEventArgs(AccessorySettingsFlowParameter accessoryParameter)
        {
            AccesoryParameter = accessoryParameter;
        }

        public AccessorySettingsFlowParameter AccesoryParameter { get; }
    }
}
