/*
 * Carries the choices made during pairing between view models, preferring the type reported by a
 * found device over the type the user selected.
 */
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Device;

namespace Gandalf.Accessory.Pairing.Base
{
    public class AccessoryPairingViewModelParameters
    {
        public AccessoryType SelectedAccessoryType { get; set; }
        public AccessoryType ActualAccessoryType
        {
            get
            {
                // Selected X with no device gives X; a device reporting Unknown gives X; a device
                // reporting Y gives Y.
                if (FoundDevice != null && FoundDevice.AccessoryType != AccessoryType.Unknown)
                {
                    return FoundDevice.AccessoryType;
                }

                return SelectedAccessoryType;
            }
        }
        public IAccessoryDevice FoundDevice { get; set; }
    }
}
