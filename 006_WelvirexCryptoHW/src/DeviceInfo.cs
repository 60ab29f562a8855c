/*
 * Holds the module's version and library details; only this assembly can set the values.
 */
using System;

namespace Welvirex.CryptoHW
{
	public class DeviceInfo
	{
		public string Version { get; internal set; }
		public string LibraryDescription { get; internal set; }
		public string LibraryVersion { get; internal set; }
		public string ManufacturerID { get; internal set; }
	}
}
