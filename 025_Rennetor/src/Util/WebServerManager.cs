/*
 * Runs one local application server process at a time and opens a browser on it.
 * StartApplicationServer picks a port, tears down any previous server and its file, launches the
 * new server hidden with that port and file, waits on the port and opens the local URL. Static
 * fields keep the process and the served file so that CleanupApplicationServer can kill the one
 * and delete the other. InitAvailableBrowsers records in properties which of three browser
 * executables are registered.
 */
using System;
using System.Diagnostics;

using Microsoft.Win32;

namespace Rennetor.Util
{

public class WebServerManager
{

    private static readonly int defaultPort = 2046;
    /// <summary>
    /// Path of the file the current server serves; the next cleanup deletes it, so the caller hands
    /// that file over.
    /// </summary>
    private static String applicationFile;
	
	private static Process appServerProcess = null;
    /**
     * Starts the embedded application server and an external web browser.
     * @param webBrowser - the path to the web browser to launch
     *                     or empty string to use the default web browser.
     * @param applicationFile - the path to the application file to serve
     */
    public static void StartApplicationServer(String webBrowser, String applicationFile)
    {
		ProcessStartInfo appServerStart = new ProcessStartInfo();
		
		String csRoot = SystemUtil.GetCsRoot();
		String arch = SystemUtil.GetArch();

		String binDir = csRoot + @"\bin\"+ arch;
		
		int port = ServerLaunchUtil.GetNextAvailablePortNumber(defaultPort);

        // Cleanup runs before the new path is stored, so it deletes the previous application file,
        // not the one just passed in.
        CleanupApplicationServer();

        WebServerManager.applicationFile = applicationFile;
		
		appServerStart.FileName = "\"" + binDir + @"\comsolmphserver.exe" + "\"";
        appServerStart.Arguments = "-Dcs.appserver";
        appServerStart.Arguments += " -Dcs.webserver";
        appServerStart.Arguments += " -Dcs.prefermph";
        appServerStart.Arguments += " -Dcs.port=" + port;
        appServerStart.Arguments += " -Dcs.applicationserver=" + "\"" + applicationFile + "\"";
        appServerStart.WindowStyle = ProcessWindowStyle.Hidden;
        appServerProcess = new Process();
        appServerProcess.StartInfo = appServerStart;
        try
        {
            appServerProcess.Start();
        }
        catch (Exception e)
        {
            // A start failure surfaces as an Exception with a fixed message key, with the original
            // exception kept as InnerException.
            throw new Exception("Could_not_start_application_server", e);
        }

        ServerLaunchUtil.WaitForPort(port);

        // After waiting on the port, a fixed two-second pause comes before the browser is opened.
        System.Threading.Thread.Sleep(2000);

        // An empty browser path opens the URL through the shell's default handler; otherwise the
        // given executable receives the URL as its argument.
        if (webBrowser.Length == 0) {
            System.Diagnostics.Process.Start("http://localhost:" + port + "/webbridge/rennetor");
        } else {
            System.Diagnostics.Process.Start(webBrowser, "http://localhost:" + port + "/webbridge/rennetor");
        }
    }

    public static void CleanupApplicationServer()
    {
        if (appServerProcess != null) {
            try {
                appServerProcess.Kill();
            } catch (Exception e) {
                Logging.Logger.Log("An error occurred while stopping the application server.");
                Logging.Logger.Log(e.Message);
            } finally {
                // The field is cleared even when Kill throws, so a failed kill is not retried.
                appServerProcess = null;
            }
        }
        if (applicationFile != null) {
            try {
                // Delete errors are swallowed and the path is forgotten either way.
                System.IO.File.Delete(applicationFile);
            } catch (Exception) {
            }
            applicationFile = null;
        }
    }
		
	public static void InitAvailableBrowsers()
	{
		// All three flags are reset to "false" first, so a browser counts as present only if a
		// scan below finds it.
		SystemUtil.SetProperty("cs.chrome.exe", "false");
		SystemUtil.SetProperty("cs.firefox.exe","false");
		SystemUtil.SetProperty("cs.iexplore.exe", "false");
		String[] knownBrowsers = {"chrome.exe","firefox.exe", "iexplore.exe"};
		// Any registry exception ends the scan silently and keeps the flags already set to "true".
		try {
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths");
			if( regKey != null ){
				String[] subKeys = regKey.GetSubKeyNames();
				foreach(String name in subKeys) {				
					foreach(String s in knownBrowsers) {
						// Subkey names are lower-cased before matching, so "Chrome.exe" sets
						// cs.chrome.exe to "true"; the machine, WOW6432Node and per-user App Paths
						// keys are scanned the same way.
						if (name.ToLower().Equals(s) ){				
    						SystemUtil.SetProperty("cs."+s, "true");				
						}
					}
				}
				regKey.Close();
			}
            regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\App Paths");
            if (regKey != null)
            {
                String[] subKeys = regKey.GetSubKeyNames();
                foreach (String name in subKeys)
                {
                    foreach (String s in knownBrowsers)
                    {
                        if (name.ToLower().Equals(s))
                        {
                            SystemUtil.SetProperty("cs." + s, "true");
                        }
                    }
                }
                regKey.Close();
            }

			regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths");
			if( regKey != null ){
				String[] subKeys = regKey.GetSubKeyNames();
				foreach(String name in subKeys) {				
					foreach(String s in knownBrowsers) {
						if (name.ToLower().Equals(s) ){				
    						SystemUtil.SetProperty("cs."+s, "true");				
						}
					}
				}			
				regKey.Close();
			}
		}
		catch(Exception)
		{		
		}
	}

}
}
