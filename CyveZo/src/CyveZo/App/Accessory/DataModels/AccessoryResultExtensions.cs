using System;
using CyveZo.App.Accessory.Device;

namespace CyveZo.App.Accessory.DataModels
{
    /// <summary>
    /// An accessory call answers with (success, value); these read the two by name.
    /// </summary>
    public static class AccessoryResultExtensions
    {
        extension<T>((bool Success, T Value) result)
        {
            /// <summary>True when the accessory answered the call.</summary>
            public bool IsSuccess => result.Success;

            /// <summary>What the accessory answered; its default when the call failed.</summary>
            public T Value => result.Value;
        }

        extension((bool Success, bool AutomaticStreaming) result)
        {
            /// <summary>
            /// Whether the accessory streams to the bonded instruments on its own (the answer to
            /// <see cref="IAccessoryDevice.GetAutomaticStreaming"/>).
            /// </summary>
            public bool IsInBondMode => result.AutomaticStreaming;
        }
    }
}
