namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Which cloud services the user may use: remote optimisation (ROS) and remote firmware update
    /// (RFU). <see cref="Unknown"/> until the cloud has answered, <see cref="Hidden"/> when the
    /// cloud services are not shown at all.
    /// </summary>
    public sealed class CloudAvailabilityInfo
    {
        public static readonly CloudAvailabilityInfo Unknown = new CloudAvailabilityInfo(null, null, null);
        public static readonly CloudAvailabilityInfo Hidden = new CloudAvailabilityInfo(false, false, true);
        public static readonly CloudAvailabilityInfo None = new CloudAvailabilityInfo(false, false, false);
        public static readonly CloudAvailabilityInfo RfuOnly = new CloudAvailabilityInfo(true, false, false);
        public static readonly CloudAvailabilityInfo All = new CloudAvailabilityInfo(true, true, false);
        private static readonly CloudAvailabilityInfo RosOnly = new CloudAvailabilityInfo(false, true, false);

        private CloudAvailabilityInfo(bool? isRfuAvailable, bool? isRosAvailable, bool? isHidden)
        {
            IsRfuAvailable = isRfuAvailable;
            IsRosAvailable = isRosAvailable;
            IsHidden = isHidden;
        }

        public bool? IsRfuAvailable { get; }

        public bool? IsRosAvailable { get; }

        public bool? IsHidden { get; }

        /// <summary>
        /// Usage data may be sent to the cloud only when the user consented to a cloud service.
        /// </summary>
        public bool CanLogData => IsRfuAvailable == true || IsRosAvailable == true;

        public static CloudAvailabilityInfo Get(bool isRfuAvailable, bool isRosAvailable)
        {
            if (isRfuAvailable)
            {
                return isRosAvailable ? All : RfuOnly;
            }

            return isRosAvailable ? RosOnly : None;
        }

        public override string ToString()
        {
            return $"RFU: {IsRfuAvailable?.ToString() ?? "?"}, ROS: {IsRosAvailable?.ToString() ?? "?"}, Hidden: {IsHidden?.ToString() ?? "?"}";
        }
    }
}
