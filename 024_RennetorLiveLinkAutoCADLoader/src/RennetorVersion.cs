/*
 * Plain data holder for one installed Rennetor release: its config listing, executable path,
 * registry key and several forms of its version.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using Microsoft.Win32;
	using System;
	using System.Diagnostics;

	public class RennetorVersion
	{
		public string ConfigListing { get; set; }

		public string ExePath { get; set; }

		public RegistryKey RennetorKey { get; set; }

		public string FileVersion { get; set; }
		public string ProductVersion { get; set; }
		public FileVersionInfo VersionInfo { get; set; }
		public Version Version { get; set; }
	}
}
