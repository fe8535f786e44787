/*
 * Carries a map from permission types to statuses, built from one pair or from a whole dictionary.
 * The dictionary passed in is stored as is and exposed read-only.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Classes
{
    public class PermissionsChangedEventArgs : EventArgs
    {
        public PermissionsChangedEventArgs(GandalfPermissionEnums type, PermissionStatus status) : this(new Dictionary<GandalfPermissionEnums, PermissionStatus>{ [type] = status})
        {
        }

        public PermissionsChangedEventArgs(Dictionary<GandalfPermissionEnums, PermissionStatus> permissions)
        {
            Permissions = permissions;
        }
        public IReadOnlyDictionary<GandalfPermissionEnums, PermissionStatus> Permissions { get; }
    }

    public static class PermissionsChangedEventExtensions
    {
        public static PermissionStatus LocationAlways(this PermissionsChangedEventArgs args)
        {
            // Indexes directly, so args without a LocationAlways entry, for example ones built
            // from a single Camera pair, throw KeyNotFoundException.
            return args.Permissions[GandalfPermissionEnums.LocationAlways];
        }
    }
}
