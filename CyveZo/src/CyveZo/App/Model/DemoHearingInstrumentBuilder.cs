/*
 * Turns a demo descriptor into a HearingInstrument in one pass. It fills the instrument info and
 * maps each program descriptor to a program. It then constructs the instrument with its default
 * volumes and gain. After that it applies the current program, volumes, battery state, supported
 * features and stream sources. Null collections in the descriptor are read as empty.
 */
using System;
using System.Linq;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Makes a demo hearing instrument from its description in the demo configuration.
	/// </summary>
	public static class DemoHearingInstrumentBuilder
	{
		public static HearingInstrument Build(DemoHearingInstrumentDescriptor descriptor, DemoModeProgramNameTranslator translator)
		{
			// HIID arrives as Base64 text. Null or empty text gives an empty array, and malformed
			// text makes Convert.FromBase64String throw FormatException.
			var info = new HearingInstrumentInfo
			{
				Side = descriptor.Side,
				HIID = string.IsNullOrEmpty(descriptor.HIID) ? Array.Empty<byte>() : Convert.FromBase64String(descriptor.HIID),
				DeviceName = descriptor.DeviceName,
				ProductName = descriptor.ProductName,
				SerialNumber = descriptor.SerialNumber,
				FirmwareRevision = descriptor.FirmwareRevision,
				HardwareRevision = descriptor.HardwareRevision,
				PrivateLabelId = descriptor.PrivateLabelId,
			};
			info.ProductInfo = new ProductInformation(descriptor.DeviceName) { FormFactor = descriptor.FormFactor };

			// Select is lazy, so the program objects are only made when the sequence is
			// enumerated. When the translator is missing or returns null, the descriptor's own
			// name is used. Every demo program is built as fitted, which is the true argument.
			var programs = (descriptor.Programs ?? Enumerable.Empty<DemoProgramDescriptor>()).Select(p =>
				new HearingInstrumentProgram(
					p.Index,
					translator?.Translate(p.UnifiedEnvironmentId, p.AccessoryType) ?? p.Name,
					(uint)p.UnifiedEnvironmentId,
					p.EnvironmentId,
					p.Category,
					p.InputMode,
					p.AccessoryType,
					p.IsAutoProgram,
					p.TSGEnabled,
					true,
					p.Features));

			// The default volumes go to the constructor, and the current volumes are set further
			// down, so the two can differ. LastFittedId takes the serial number, or an empty
			// string when that is null.
			var instrument = new HearingInstrument(descriptor.Side, info, programs, new Volume(descriptor.DefaultDeviceVolume), new Volume(descriptor.DefaultMicrophoneVolume), descriptor.GainInfo)
			{
				LastFittedId = descriptor.SerialNumber ?? string.Empty,
				FittingStoreId = descriptor.FittingStoreId,
				FittingHcpId = descriptor.FittingHcpId,
				IsReceiverInEarSupported = descriptor.IsReceiverInEarSupported,
				IsRFUEnabled = descriptor.IsRFUEnabled,
				IsRFTEnabled = descriptor.IsRFTEnabled,
				MixInSupported = descriptor.MixInSupported,
				IsAshaStreamingSupported = descriptor.IsAshaStreamingSupported,
			};

			// Features are added to the instrument's own set, one by one.
			foreach (var feature in descriptor.SupportedFeatures ?? Enumerable.Empty<SupportedFeatures>())
			{
				instrument.SupportedHIFeatures.Add(feature);
			}

			// The selected program and current volumes are applied after construction, overwriting
			// whatever the constructor chose.
			instrument.SelectedProgramIndex = descriptor.SelectedProgramIndex;
			instrument.DeviceVolume = new Volume(descriptor.DeviceVolume);
			instrument.MicrophoneVolume = new Volume(descriptor.MicrophoneVolume);
			instrument.SetRechargeableStatus(descriptor.BatteryChargingSupported);
			instrument.SetBatteryLevel(descriptor.BatteryLevel);
			instrument.SetBatteryChargerState(descriptor.BatteryChargingState);

			// Stream sources are copied into the instrument's collection. Null gives none.
			foreach (var streamSource in descriptor.StreamSources ?? Enumerable.Empty<StreamSource>())
			{
				instrument.StreamSources.Add(streamSource);
			}

			return instrument;
		}
	}
}
