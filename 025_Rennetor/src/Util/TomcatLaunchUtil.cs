/*
 * Launches and tears down a separate Java process that runs the Catalina bootstrap to serve the
 * help documentation. StartDocumentationServer checks the doc root, builds a writable run
 * directory in the temp dir by copying the help conf files, picks a free port, assembles the
 * java.exe command line, starts the process and returns a status message. Static flags shared with
 * StopDocumentationServer record whether the last start succeeded or failed, and
 * CloseDocumentationServer stops the process before removing the run directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using Rennetor.Logging;

namespace Rennetor.Util
{
public class TomcatLaunchUtil
{
    /// <summary>
    /// Set when Process.Start throws, so that StopDocumentationServer does not call Kill on a
    /// process that never ran.
    /// </summary>
    private static Boolean docServerStartupFailed = false;
    /// <summary>
    /// Writable Catalina base that setupRunDir rebuilds on each start and that
    /// CloseDocumentationServer deletes recursively.
    /// </summary>
    private static string CATALINA_BASE = SystemUtil.GetTempDir() + @"\docserver";
    public static string DOC_SERVER_PORT_MESSAGE = "Started on port: ";
	private static Boolean docServerStarted;
	
	private static Process documentationServerProcess;
	
	/// <summary>
	/// Returns null when a previous start succeeded and nothing has stopped it since, the port
	/// message on success, and readable error text otherwise.
	/// </summary>
	public static String StartDocumentationServer()
	{
		if (docServerStarted) {
            return null;
        }

		ProcessStartInfo docServerStart = new ProcessStartInfo();
		

		String csRoot = SystemUtil.GetCsRoot();
		String arch = SystemUtil.GetArch();

		String catalinaHome = csRoot + @"\bin\tomcat";
		
		// Set base directory to docroot/help. This directory is not 
		// writable, so we then need to create a writable catalina base directory.
		String docRoot = SystemUtil.GetDocRoot();
		if (!System.IO.Directory.Exists(docRoot)) {
		    return "Documentation root directory '" + docRoot + "' does not exist.";
		}
		String catalinaBase = setupRunDir(docRoot+@"\help");
		// setupRunDir reports both a failed installation check and a failed copy as an empty
		// string.
		if( catalinaBase.Length == 0 ){
			return "The help system is not fully installed.";
		}
		
		String deployDir = catalinaBase + @"\wtpwebapps";
		
		String classpath = catalinaHome + @"\bin\bootstrap.jar;" 
		                 + catalinaHome + @"\bin\tomcat-juli.jar";
		
		// Quoted so that a root path with spaces stays one token; the path-valued properties below
		// are quoted the same way.
		docServerStart.FileName = "\"" + csRoot + @"\java\" + arch + @"\jre\bin\java.exe" + "\"";
		docServerStart.Arguments = "-Dcatalina.base=" + "\"" + catalinaBase + "\"";
		docServerStart.Arguments = docServerStart.Arguments + 
			 " -Dcatalina.home=" + "\"" + catalinaHome + "\"";
		docServerStart.Arguments = docServerStart.Arguments +
			 " -Dwtp.deploy=" + "\"" + deployDir + "\"";
		docServerStart.Arguments = docServerStart.Arguments +
			" -Djava.endorsed.dir=" +  "\"" + catalinaHome + @"\endorsed" + "\"";
		docServerStart.Arguments = docServerStart.Arguments +
			" -Dcs.webdocroot=" + "\"" + docRoot + @"\help\wtpwebapps\ROOT\doc" + "\"";
		docServerStart.Arguments = docServerStart.Arguments +
			" -Dcs.root=" + "\"" + csRoot + "\"";
		docServerStart.Arguments = docServerStart.Arguments + 
            " -Dcs.prefsdir=" + "\"" + SystemUtil.getSettingsDirName() + "\"";
		docServerStart.Arguments = docServerStart.Arguments +
			" -Dcs.docroot=" + "\"" + docRoot + "\"" ;
		if (SystemUtil.IsDevelop()) {
		    docServerStart.Arguments += " -Dcs.develop=on" ;
		}
		if (IsDebugDocServer()) {
			docServerStart.Arguments = docServerStart.Arguments +
				" -Dcs.docserverlogfile=" + "\"" +
				SystemUtil.getSettingsDirName() + @"\docserver\logs\docserverlog.txt" + "\"";
		}
		String docServerDir = SystemUtil.GetProperty("cs.docserverdir", SystemUtil.getSettingsDirName() +  @"\docserver");
		docServerStart.Arguments = docServerStart.Arguments +
			" -Dcs.docserverdir=" + "\"" + docServerDir + "\"" ;
		
		// A negative result from the port lookup means no free port was found, and the launch is
		// abandoned.
		int docServerPort = ServerLaunchUtil.GetNextAvailablePortNumber(Convert.ToInt32(SystemUtil.GetDocPort()));           
		if (docServerPort < 0) {
			return "Could not find an available port to start the help system.";
		}
		// The chosen port is stored in cs.docport before GetDocPort is read for the argument and
		// for the success message.
		SystemUtil.SetProperty("cs.docport", Convert.ToString(docServerPort));
		docServerStart.Arguments = docServerStart.Arguments +
			" -Dcs.docport=" + SystemUtil.GetDocPort();
		
		docServerStart.Arguments = docServerStart.Arguments +
			" -Dsolr.data.dir=" + "\"" + SystemUtil.getSettingsDirName() +  @"\solr" + "\"" ;
		
		docServerStart.Arguments = docServerStart.Arguments + 				
			" -Dsolr.solr.home=" + "\"" + csRoot +  @"\bin\solr" + "\"" ;
		
		docServerStart.Arguments = docServerStart.Arguments +
			" -classpath " + "\"" + classpath + "\"";

		docServerStart.Arguments += " org.apache.catalina.startup.Bootstrap";
		docServerStart.Arguments += " start";
		// The console window stays visible only when cs.debugdocserver is "on", which also adds
		// the log file property and fuller error text.
		if (!IsDebugDocServer()) {
			docServerStart.WindowStyle = ProcessWindowStyle.Hidden;
		}
        documentationServerProcess = new Process();
		documentationServerProcess.StartInfo = docServerStart;
        try
        {
		documentationServerProcess.Start();	
        }
        catch (Exception e)
        {			
			// Marks the failure so a later stop skips Kill; docServerStarted stays false, so the
			// next call tries the launch again.
			docServerStartupFailed = true;
            String res =  "Could not start the help system." ;
			if (IsDebugDocServer())
			{
				res = res + "\n\n" + "Message: " + e.Message + "\n\n" +
				"Start command:" + "\n\n" + docServerStart.FileName  + "\n\n" +
				"Start parameters:"  + "\n\n" + docServerStart.Arguments;
			}			
            return res;
        }	
		docServerStarted = true;
		docServerStartupFailed = false;
		return DOC_SERVER_PORT_MESSAGE + SystemUtil.GetDocPort();
	}
	
	static Boolean IsDebugDocServer()
	{
	    // Any value other than exactly "on", including the "off" default, leaves debugging
	    // disabled.
	    return SystemUtil.GetProperty("cs.debugdocserver", "off").Equals("on");	
	}
	
	public static void StopDocumentationServer()
	{
        // docServerStarted is cleared only when Kill succeeds; a failed Kill is logged, the flag
        // stays set, and later starts return null.
        if (documentationServerProcess != null && !docServerStartupFailed)
        {
            try
            {
                documentationServerProcess.Kill();
		docServerStarted = false;
            } catch (Exception e) {
                Logger.Log("An error occurred while stopping the documentation server.");
                Logger.Log(e.Message);
            }
        }
	}
	
	public static void CloseDocumentationServer()
	{
	    StopDocumentationServer();
            // The temp run directory is deleted recursively after stopping, so the next start
            // rebuilds it; a delete failure is only logged.
            if (System.IO.Directory.Exists(CATALINA_BASE))
            {
                try
                {
                    System.IO.Directory.Delete(CATALINA_BASE, true);
                }
                catch (Exception e)
                {
		    Logger.Log("Failed to delete documentation server temporary directory " + CATALINA_BASE + ".");
                    Logger.Log(e.Message);
                }
            }
	}
	

	/// <summary>
	/// Returns the Catalina base path after copying every file in helpDocDir\conf into its conf
	/// folder, overwriting earlier copies, or an empty string when the installation check fails or
	/// any directory or copy step throws.
	/// </summary>
	private static String setupRunDir(String helpDocDir)
    {
		String csRoot = SystemUtil.GetCsRoot();
		if (!verifyInstallation(csRoot, helpDocDir)) {
			return "";
		}
		String catalinaBase = "";
        try{			
            catalinaBase = CATALINA_BASE;
            System.IO.Directory.CreateDirectory(catalinaBase);
            System.IO.Directory.CreateDirectory(catalinaBase+@"\webapps");
            System.IO.Directory.CreateDirectory(catalinaBase+@"\conf");
            String[] files = System.IO.Directory.GetFiles(helpDocDir+@"\conf");
            foreach (String fileName in files) {
				String justFileName = Path.GetFileName(fileName);
				String dest = Path.Combine(catalinaBase + @"\conf", justFileName);
				System.IO.File.Copy(fileName, dest, true);
			}
        } catch (Exception e) {
            Logger.Log("An error occurred while creating the documentation server configuration directory.");
            Logger.Log(e.Message);
            catalinaBase = "";
        }		
		return catalinaBase;
	}
	
	/// <summary>
	/// True only when the Solr home, the help conf folder and both required web archives are
	/// present.
	/// </summary>
	private static Boolean verifyInstallation(String csRoot, String helpDocDir) 
	{		
		return System.IO.Directory.Exists( csRoot + @"\bin\solr")
			&& System.IO.Directory.Exists(helpDocDir+@"\conf") 
			&& System.IO.File.Exists(helpDocDir+@"\wtpwebapps\solr.war")
			&& System.IO.File.Exists(helpDocDir+@"\wtpwebapps\docserver.war");
	}
}

}
