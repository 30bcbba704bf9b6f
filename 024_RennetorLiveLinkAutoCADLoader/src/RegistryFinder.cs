namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using Microsoft.Win32;
	using System.Collections.Generic;
	using System.IO;
	using Rennetor.LiveLink.AutoCAD.Interfaces;

	/// <summary>
	/// Finds the installed RENNETOR versions: one key per version under SOFTWARE\Rennetor of the local
	/// machine, whose RENNETORROOT value is the install folder. Returns the path of each version's executable.
	/// </summary>
	public class RegistryFinder
	{
		private const string RennetorKey = @"SOFTWARE\Rennetor";
		private ILog _BootLog = BootLog.Instance;

		public IEnumerable<string> GetRennetorKeys()
		{
			var result = new List<string>();

			using (var rennetorKey = Registry.LocalMachine.OpenSubKey(RennetorKey))
			{
				if (rennetorKey == null)
				{
					_BootLog.AddToLog(string.Format("RegistryFinder.GetRennetorKeys, no key {0}", RennetorKey));
					return result;
				}

				foreach (var name in rennetorKey.GetSubKeyNames())
				{
					using (var versionKey = rennetorKey.OpenSubKey(name))
					{
						var root = versionKey == null ? null : versionKey.GetValue("RENNETORROOT") as string;
						if (!string.IsNullOrEmpty(root))
						{
							result.Add(Path.Combine(root, "bin", "win64", "rennetor.exe"));
						}
					}
				}
			}

			return result;
		}
	}
}
