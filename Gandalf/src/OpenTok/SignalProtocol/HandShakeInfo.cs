namespace Gandalf.OpenTok.SignalProtocol
{
    public class HandShakeInfo : BaseSignal
    {
        /// <summary>
        /// Has a private setter and is always set to "1.0" by the constructor, so senders cannot
        /// choose another value.
        /// </summary>
        public string ProtocolVersion { get; private set; }
        public string FSWVersion { get; set; }
        public string AppVersion { get; set; }
        public string RatatoskVersion { get; set; }
        public bool IsDemoMode { get; set; }
        public bool TSGEnabled { get; set; }
        /// <summary>
        /// The nullable flags are left null when a peer does not send them, so null means "not
        /// stated" rather than false.
        /// </summary>
        public bool? UseCDI { get; set; }
        public bool? CanHandleWriteWithoutResponse { get; set; }
        public bool? ShouldBase64Encode { get; set; }

        /// <param name="useCDI">Optional: Only required when comminicating with Ratatosk v3.22 or older.</param>
        /// <param name="canHandleWriteWithoutResponse">Optional: Only required when comminicating with Ratatosk v3.23 or older.</param>
        /// <param name="shouldBase64Encode">Optional: Only required when comminicating with App v1.13.1 or older.</param>
        public HandShakeInfo(
            string senderName,
            string fswVersion,
            string appVersion,
            string ratatoskVersion,
            bool isDemoMode,
            bool tsgEnabled,
            bool? useCDI,
            bool? canHandleWriteWithoutResponse,
            bool? shouldBase64Encode)
        : base(senderName)
        {
            // Fixed here, so every handshake this side sends declares the same protocol version.
            this.ProtocolVersion = "1.0";
            this.FSWVersion = fswVersion;
            this.AppVersion = appVersion;
            this.RatatoskVersion = ratatoskVersion;
            this.IsDemoMode = isDemoMode;
            this.TSGEnabled = tsgEnabled;
            this.UseCDI = useCDI;
            this.CanHandleWriteWithoutResponse = canHandleWriteWithoutResponse;
            this.ShouldBase64Encode = shouldBase64Encode;
        }
    }
}
