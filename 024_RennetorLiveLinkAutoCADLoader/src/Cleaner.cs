namespace Rennetor.LiveLink.AutoCAD.Loader
{
    using System;
    using System.IO;
    using System.Linq;

    public class Cleaner
    {
		private readonly BootLog _BootLog = BootLog.Instance;

		public void RemoveTempFiles()
		{
			const string funcName = "Cleaner.RemoveTempFiles()";
			_BootLog.AddToLog(funcName + " entering method");

			var path = Path.GetTempPath();
			_BootLog.AddToLog(string.Format("RemoveTempFiles temp path: {0}",path));

			var files = Directory.EnumerateDirectories(path);

			var temps = from file in files where file.Contains("LLACAD_") select file;


			try
			{
				if (null != temps && temps.Count() > 0)
				{
					temps.ToList().ForEach(x =>
						{
							try
							{
							_BootLog.AddToLog(string.Format("{0}, attempting to delete file or folder {1}", funcName, x));

							File.SetAttributes(x, FileAttributes.Normal);

							Directory.Delete(x, true);
							}
							catch (System.IO.IOException)
							{   //  This folder is locked, move on to the next one.
								_BootLog.AddToLog(string.Format("{0}, IOException thrown while attempting to delete {1}", funcName, x));
							}
							catch (UnauthorizedAccessException)
							{   //  No permission for this folder, move on to the next one.
								_BootLog.AddToLog(string.Format("{0}, UnauthorizedAccessException thrown while attempting to delete {1}", funcName, x));
							}

						});
				}
			}
			catch(System.IO.IOException)
			{   //  We can't delete the files because they are
				//  locked by AutoCAD. Hopefully the next time CAD is restarted.
				_BootLog.AddToLog(funcName + " IOException thrown while attempting to delete temp files");
			}
			catch (UnauthorizedAccessException)
			{
				//  We do not have permission to delete these temp files, 
				//  nothing much we can do, continue on loading the plugin.
				_BootLog.AddToLog(funcName + " UnauthorizedAccessException thrown while attempting to delete temp files");
			}
			
		}
    }
}
