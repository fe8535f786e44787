namespace CyveZo.App.Model
{
	public enum HIBatteryChargingState
	{
		None = 0,
		NotCharging,
		Charging,
		ChargingBoxAttached,
		Discharging,
		HIBatteryIsNotCharging = NotCharging,
		HearingInstrumentBatteryCharging = Charging,
	}
}
