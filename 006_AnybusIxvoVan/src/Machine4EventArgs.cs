/*
 * Carries one event's values: two 16-bit counters, a seven-character part number, seven flags and
 * a byte-indexed 32-bit measurement, all zero or false until set.
 */
using System;
using System.Collections.Generic;
using TORRELIO.AnybusNetGateway;

namespace Anybus.IxvoVan
{
	[GeneratedReceiveContainerAttribute]
	public class Machine4EventArgs : EventArgs
	{
		public Int16 Part_Counter_Load { get; set; }
		public Int16 Part_Counter_Unload { get; set; }
		public IList<Char> PartNumber_From_cell { get; private set; }
		public Boolean Robot_stopped { get; set; }
		public Boolean Robot_Running_In_Auto { get; set; }
		public Boolean Robot_waiting { get; set; }
		public Boolean Warning { get; set; }
		public Boolean SPARE_1 { get; set; }
		public Boolean SPARE_2 { get; set; }
		public Boolean SPARE_3 { get; set; }
		public Boolean SPARE_4 { get; set; }
		public Byte Measurement_INDEX { get; set; }
		public Int32 Measurement_VALUE { get; set; }
		public Machine4EventArgs()
		{
			// Fixed length: slots can be overwritten, but Add or Remove through IList throw
			// NotSupportedException, and unset slots hold '\0'.
			PartNumber_From_cell = new Char[7];
		}
	}
}
