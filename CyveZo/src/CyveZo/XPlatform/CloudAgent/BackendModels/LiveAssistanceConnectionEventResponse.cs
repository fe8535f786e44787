namespace CyveZo.XPlatform.CloudAgent.BackendModels
{
    /// <summary>
    /// The cloud's answer to a live assistance connection event.
    /// </summary>
    public class LiveAssistanceConnectionEventResponse
    {
        /// <summary>
        /// False when the session is no longer active.
        /// </summary>
        public bool IsEventAllowed { get; set; }
    }
}
