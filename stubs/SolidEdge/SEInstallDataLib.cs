/*
 * Stand-in for Solid Edge's install data library (SEInstallDataLib): where the program is
 * installed. The host program sets the folder; it defaults to the running program's folder.
 */
using System;

namespace SEInstallDataLib
{
    public class SEInstallData
    {
        public static string InstalledPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        public string GetInstalledPath() { return InstalledPath; }
    }
}
