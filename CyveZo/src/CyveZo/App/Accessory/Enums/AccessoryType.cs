namespace CyveZo.App.Accessory.Enums
{
    public enum AccessoryType
    {
        NotSet,
        Unknown,
        HI,
        RemoteControl,
        Remote,
        TV,
        TvStreamer2,
        TVStreamer3,
        TVConnector,
        TvAdapter,
        TvAnalogStreamer,
        Mic,
        Mic4,
        MultiMic,
        Sas,

        // The firmware packages name the accessories the app pairs as these.
        Tvstreamer = TVStreamer3,
        Multimic = MultiMic,
    }
}
