using CyveZo.XPlatform.RemoteCommunication.Domain.JSON;

namespace CyveZo.XPlatform.RemoteCommunication.GNR
{
    /// <summary>
    /// The serializer of the hearing-instrument remote protocol: the JSON remote messages.
    /// </summary>
    public class RemoteCommunicationGnrSerializer : JsonRemoteMessageSerializer
    {
    }
}
