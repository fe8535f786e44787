using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

/// <summary>
/// Exposes the build time stamp read from the embedded "BuildInfo.json" resource, loaded once on
/// first use of TimeStampUtc.
/// </summary>
public static class BuildInfo
{
    private static BuildInfoData BuildInfoDataFactory()
    {
        // Any failure with the Danish culture, not only a missing culture, retries once with the
        // invariant culture; a second failure reaches the caller.
        try
        {
            // we need da-dk, due to a bug in jenkins, which injects dots instead of sleshes in date.
            return BuildInfoDataForCulture(new System.Globalization.CultureInfo("da-DK"));
        }
        catch (Exception)
        {
            return BuildInfoDataForCulture(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    private static BuildInfoData BuildInfoDataForCulture(System.Globalization.CultureInfo cultureInfo)
    {
        var assembly = typeof(BuildInfo).GetTypeInfo().Assembly;

        // should have the cmd: set BuildInfoOutputPath=$(SolutionDir)%(_BuildInfoMatches.RelativeDir)BuildInfo.json\r\n -> generates the file BuildInfo.json 
        var stream = assembly.GetManifestResourceStream("BuildInfo.json");
        // Deserializing iOS embedded resource causes - Unexpected character encountered while parsing value: . Path '', line !0, position 2.
        stream.SkipBOM();
        // The culture is used only to read the time stamp with this pattern.
        var settings = new DataContractJsonSerializerSettings
        {
            DateTimeFormat = new DateTimeFormat(@"yyyy-MM-ddTHH:mm:ssZ", cultureInfo)
        };
        var ser = new DataContractJsonSerializer(typeof(BuildInfoData), settings);

        return ser.ReadObject(stream) as BuildInfoData;
    }

    /// <summary>
    /// Drops every byte before the first '{' and leaves the position on it; with no '{' it rewinds
    /// to the start. The stream must support seeking.
    /// </summary>
    private static void SkipBOM(this Stream stream)
    {
        var byteRBR = stream.ReadByte(); // it should be a '{' which is also read.
        while (byteRBR != -1)
        {
            if (byteRBR == '{')
            {
                // { found (followed by BOM or maybe nothing if json file is empty). Put back and return.
                stream.Seek(-1, SeekOrigin.Current);
                return;
            }
            byteRBR = stream.ReadByte();
        }
        // No '{' found, start reading from here. (Should never happen)
        stream.Seek(0, SeekOrigin.Begin);

    }

    [DataContract]
    private class BuildInfoData
    {
        [DataMember]
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// With this constructor an exception from the factory is cached and rethrown on every later
    /// read.
    /// </summary>
    private static readonly Lazy<BuildInfoData> _data = new Lazy<BuildInfoData>(BuildInfoDataFactory);

    public static DateTime TimeStampUtc { get { return _data.Value.TimeStamp; } }
}
