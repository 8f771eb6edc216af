/*
 * Firmware for a panel slot, whose description adds a prefix and the slot, e.g. "Panel <base
 * description>, Slot: 2".
 */
namespace RackUtils
{
	using System.IO;

	public class PanelFirmware: Firmware
	{
		private int _slot;

		public PanelFirmware(FileInfo fileInfo, string version, int slot): base(fileInfo, version)
		{
			_slot = slot;
		}

		public int Slot {get{return _slot;}}

		public override string Description
		{
			get 
			{
				return "Panel " + BaseDescription + ", Slot: " + Slot;
			}
		}
	}
}
