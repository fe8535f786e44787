namespace CyveZo.App.BLE
{
    /// <summary>
    /// Describes the phone: model and operating system.
    /// </summary>
    public class BLEHostInformation
    {
        public string HostName { get; set; }

        public string OSVersion { get; set; }

        public string OSSDKVersion { get; set; }

        public string OSBuild { get; set; }

        public string Version { get; set; }
    }
}
