/*
 * Holds twelve independent Boolean parameters, each false until set. Unlike the Machine types in
 * this namespace, it is marked with the post-container attribute instead of the receive one and
 * does not derive from EventArgs.
 */
using System;
using TORRELIO.AnybusNetGateway;

namespace Anybus.IxvoVan
{
	[GeneratedPostContainerAttribute]
	public class Output_ParametersContainer
	{
		public Boolean Parameter_1 { get; set; }
		public Boolean Parameter_2 { get; set; }
		public Boolean Parameter_3 { get; set; }
		public Boolean Parameter_4 { get; set; }
		public Boolean Parameter_5 { get; set; }
		public Boolean Parameter_6 { get; set; }
		public Boolean Parameter_7 { get; set; }
		public Boolean Parameter_8 { get; set; }
		public Boolean Parameter_9 { get; set; }
		public Boolean Parameter_10 { get; set; }
		public Boolean Parameter_11 { get; set; }
		public Boolean Parameter_12 { get; set; }
	}
}
