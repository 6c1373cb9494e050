/*
 * Holds byte-sized settings for adding a device through a wireless dialog. It is serializable,
 * with sequential layout packed to one byte, so fields follow declaration order with no padding.
 */
using System;
using System.Runtime.InteropServices;
using Fiber.ViewModel;

namespace Fiber.View.WrlsDialog
{
	[Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class AddAstraVM
	{
		private byte liter = 0;
		public byte Liter
		{
			get => this.liter;
			set => this.liter = value;
		}
		private byte timeControl = 0;
		public byte TimeControl
		{
			get => this.timeControl;
			set => this.timeControl = value;
		}
		private byte reserve;
		public byte Reserve
		{
			get => this.reserve;
			set => this.reserve = value;
		}
		/// <summary>
		/// TimeOutControl wraps timeControlStartup, which is the only signed field.
		/// </summary>
		private sbyte timeControlStartup;
		public sbyte TimeOutControl
		{
			get => this.timeControlStartup;
			set => this.timeControlStartup = value;
		}
		private byte radioType = 0;
		public byte RadioType
		{
			get => this.radioType;
			set => this.radioType = value;
		}
		private byte restoreTime = 0;
		public byte RestoreTime
		{
			get => restoreTime;
			set => restoreTime = value;
		}
		/// <summary>
		/// Maps restoreTime to a two-choice index. Reading: 0 gives 0, and any other value gives 1.
		/// Writing 0 clears the field, and any nonzero index stores 10. For example, a RestoreTime
		/// of 25 reads as index 1, and writing that index back stores 10.
		/// </summary>
		public byte RestoreTimeIndex
		{
			get
			{
				if (restoreTime == 0) return 0;
				else return 1;
			}
			set
			{
				if (value == 0) restoreTime = 0;
				else restoreTime = 10;
			}
		}
	}
}
