/*
 * Carries a single permission and its status. The parameterless constructor leaves
 * PlatformPermission null, and the property stays settable afterwards.
 */
using System;
using Gandalf.CommonPermissions;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Classes
{
    public class PermissionChangedEventArgs : EventArgs
    {
        public IPlatformPermission PlatformPermission { get; set; }

        public PermissionChangedEventArgs() { }
        public PermissionChangedEventArgs(IPlatformPermission platformPermission)
        {
            PlatformPermission = platformPermission;
        }
    }
}
