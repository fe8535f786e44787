/*
 * Contract giving access to one ConnectionManager and one ModelObserver.
 */
using System;
using System.Collections.Generic;
using CyveZo.App.Common;

namespace Gandalf.Wearables
{
    public interface IDeviceManager
    {
        ConnectionManager ConnectionManager { get; }
        ModelObserver ModelObserver { get; }
    }
}
