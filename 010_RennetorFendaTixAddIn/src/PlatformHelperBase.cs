/*
 * Reports the target platform from the name of the folder holding the executing assembly, and
 * reads a per-user registry switch for debugging.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Rennetor.FendaTix.AddIn {
public static class PlatformHelperBase
{
	public static CompiledPlatform getPlatform()
	{		
		
		DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));		
		CompiledPlatform compiledPlatform;
		// Only a folder named exactly win32 gives x86; win64 and any other name give x64.
		switch (di.Name)
		{
			case "win32":
				compiledPlatform = CompiledPlatform.x86;
				break;
			case "win64":
				compiledPlatform = CompiledPlatform.x64;
				break;
			default:
				compiledPlatform = CompiledPlatform.x64;
				break;
		}
		DebugMsgOut.writeToFile("compiledPlatform = " + compiledPlatform, LogLevel.DEBUG);
		return compiledPlatform;
  }
  
  public static bool GetDebugRegistrySetting()
  {
    string keyPath = @"SOFTWARE\Rennetor\RENNETOR40";
    // True only when the value under HKEY_CURRENT_USER is the string "1"; a missing key or value
    // gives false.
    using (RegistryKey val = Registry.CurrentUser.OpenSubKey(keyPath))
    if (val != null)
    {
      string type = (string) val.GetValue("FENDATIXJAVADEBUG");
      if (type != null && type.Equals("1"))
      {
        return true;
      }
    }
    return false;
  }

}
}
