/*
 * Contract exposing two read-only flags about tracking, IsEnabled and IsAccepted.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Extensions;
using CyveZo.App.Tracking;

namespace Gandalf.Services.Tracking
{
    public interface ITrackingEnabledService
    {
        bool IsEnabled { get; }
        bool IsAccepted { get; }
    }
}
