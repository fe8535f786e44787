namespace CyveZo.App.Model.Accessories
{
	/// <summary>
	/// The memory slots of a hearing instrument, counted from one; the value is the slot index
	/// (Slot7, index 6, holds an Auracast broadcast).
	/// </summary>
	public enum MemorySlot : byte
	{
		Slot1 = 0,
		Slot2,
		Slot3,
		Slot4,
		Slot5,
		Slot6,
		Slot7,
		Slot8,
		Slot9,
		Slot10,
		Slot11,
		Slot12,
		Slot13,
		Slot14,
		Slot15,
		Slot16,
	}
}
