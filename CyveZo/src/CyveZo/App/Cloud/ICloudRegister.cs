using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The app's registration with the cloud and the services the cloud enables for it.
    /// </summary>
    public interface ICloudRegister : INotifyPropertyChanged
    {
        event EventHandler AppRegisteredInCloud;

        event EventHandler<CloudRegistrationChangedEventArgs> CloudRegistrationChanged;

        bool IsTeleAudiologyEnabled { get; }

        bool? IsRfuEnabledGlobally { get; }

        bool? IsRfuEnabledForInstruments { get; }

        Task<bool> IsRemoteOptimizationServiceAvailableAsync();

        /// <summary>
        /// Tells the cloud that a live assistance call reached the app.
        /// </summary>
        void LiveAssistCallReceived();
    }
}
