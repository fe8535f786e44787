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
        Tvstreamer,
        TvStreamer2,
        TVStreamer3,
        TVConnector,
        TvAdapter,
        TvAnalogStreamer,
        Mic,
        Mic4,
        MultiMic,
        Multimic,
        Sas,
    }
}
