/*
 * Contract for demo accessory devices. It hands out an unpaired demo BLE device and an
 * advertisement package for an accessory type. It can pair, remove and rename devices, and reports
 * those changes through events.
 */
using System;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Scanning;

// ReSharper disable once CheckNamespace
namespace Gandalf.Accessory.Demo
{
    public interface IDemoAccessoryManager
    { 
        event EventHandler<IAccessoryDevice> DemoDeviceMagicPaired;
        event EventHandler<IAccessoryDevice> DemoDeviceRemoved;
        /// <summary>
        /// Carries no device argument, unlike the single-device events around it.
        /// </summary>
        event EventHandler DemoDevicesRemoved;
        event EventHandler<IAccessoryDevice> DemoDeviceRenamed;
        bool DemoDevicesAvailable { get; }
        DemoBleDevice GetFirstAvailableUnpairedDemoBleDevice(AccessoryType accessoryType);
        AccessoryAdvertisementPackage GetDemoAccessoryAdvertisementPackage(AccessoryType accessoryType, DemoBleDevice demoBleDevice);
        void MagicPairDemoDevice(IAccessoryDevice accessoryDevice);
        void RemoveAllDemoDevices();
        void RemoveHiStreamSource(IAccessoryDevice accessoryDevice);
        void InitDemoDevices();
    }
}
