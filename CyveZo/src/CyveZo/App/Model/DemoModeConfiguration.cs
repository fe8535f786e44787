using System.Collections.Generic;
using CyveZo.App.Accessory.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyveZo.App.Model
{
	/// <summary>
	/// What the demo mode shows: the demo hearing instruments with their programs and state, and
	/// the demo accessories. Read from the embedded DemoModeConfiguration.json.
	/// </summary>
	public class DemoModeConfiguration
	{
		public HearingSystemConfiguration HearingSystemConfiguration { get; set; } = HearingSystemConfiguration.Binaural;

		public List<DemoHearingInstrumentDescriptor> HearingInstruments { get; set; } = new List<DemoHearingInstrumentDescriptor>();

		public List<DemoAccessoryDescriptor> DemoAccessoryDescriptors { get; set; } = new List<DemoAccessoryDescriptor>();

		public static DemoModeConfiguration LoadDemoModeConfiguration(string json)
		{
			var settings = new JsonSerializerSettings();
			settings.Converters.Add(new StringEnumConverter());
			return JsonConvert.DeserializeObject<DemoModeConfiguration>(json, settings) ?? new DemoModeConfiguration();
		}
	}

	/// <summary>
	/// One demo hearing instrument: identity, battery, volumes and programs.
	/// </summary>
	public class DemoHearingInstrumentDescriptor
	{
		public HearingInstrumentSide Side { get; set; }
		public string DeviceName { get; set; }
		public string ProductName { get; set; }
		public string SerialNumber { get; set; }
		public string HIID { get; set; }
		public string FirmwareRevision { get; set; }
		public string HardwareRevision { get; set; }
		public int PrivateLabelId { get; set; }
		public string FittingStoreId { get; set; }
		public string FittingHcpId { get; set; }
		public ProductInformationFormFactor FormFactor { get; set; }
		public int BatteryLevel { get; set; } = 10;
		public bool BatteryChargingSupported { get; set; }
		public HIBatteryChargingState BatteryChargingState { get; set; }
		public byte DeviceVolume { get; set; } = 128;
		public byte MicrophoneVolume { get; set; } = 128;
		public byte DefaultDeviceVolume { get; set; } = 128;
		public byte DefaultMicrophoneVolume { get; set; } = 128;
		public ProgramIndex SelectedProgramIndex { get; set; }
		public bool MixInSupported { get; set; }
		public bool IsAshaStreamingSupported { get; set; }
		public bool IsReceiverInEarSupported { get; set; }
		public bool IsRFUEnabled { get; set; }
		public bool IsRFTEnabled { get; set; }
		public List<SupportedFeatures> SupportedFeatures { get; set; } = new List<SupportedFeatures>();
		public GainInfo GainInfo { get; set; }
		public List<DemoProgramDescriptor> Programs { get; set; } = new List<DemoProgramDescriptor>();
		public List<StreamSource> StreamSources { get; set; } = new List<StreamSource>();
	}

	/// <summary>
	/// One program of a demo hearing instrument. The shown name comes from the unified
	/// environment through the program name translator; <see cref="Name"/> is used when it gives
	/// none.
	/// </summary>
	public class DemoProgramDescriptor
	{
		public ProgramIndex Index { get; set; }
		public string Name { get; set; }
		public int UnifiedEnvironmentId { get; set; }
		public int EnvironmentId { get; set; }
		public ProgramCategory Category { get; set; } = ProgramCategory.Standard;
		public ProgramInputMode InputMode { get; set; }
		public ProgramAccessoryType AccessoryType { get; set; }
		public bool IsAutoProgram { get; set; }
		public bool TSGEnabled { get; set; }
		public List<FeatureDescriptor> Features { get; set; } = new List<FeatureDescriptor>();
	}

	/// <summary>
	/// A demo accessory: <see cref="StringResource"/> names the string that gives its name.
	/// </summary>
	public class DemoAccessoryDescriptor
	{
		public byte Index { get; set; }
		public AccessoryType AccessoryType { get; set; }
		public bool IsPaired { get; set; }
		public string StringResource { get; set; }
	}
}
