namespace CyveZo.App.Model
{
	/// <summary>
	/// Whether a hearing instrument charges. An instrument out of its charger runs on its battery
	/// (<see cref="None"/>, read also as not charging or discharging); one on charge sits in its
	/// charging box.
	/// </summary>
	public enum HIBatteryChargingState
	{
		None = 0,
		Charging,
		NotCharging = None,
		Discharging = None,
		HIBatteryIsNotCharging = None,
		HearingInstrumentBatteryCharging = None,
		ChargingBoxAttached = Charging,
	}
}
