/*
 * Turns a server-side exception description into a client exception. It first writes the stack
 * trace elements into text, one per line. Errors flagged RennetorError become a license exception,
 * a method exception carrying each application method error, or a plain server exception. Each of
 * these then gets the message list, the close flag and the message URL. Any other error becomes an
 * UnexpectedServerException carrying the log-file and out-of-memory flags.
 */
using System;
using System.Text;
using System.IO;
using Rennetor.NData;
using Rennetor.Util;

namespace Communication.Communication
{
	/// <summary>
	/// Creates client exceptions from exceptions reported by the server.
	/// </summary>
	public class CommandUtil
	{
		public static Exception createException(NException nException) 
		{
			StringBuilder sb = new StringBuilder();
			using (TextWriter writer = new StringWriter(sb))
			{
				foreach (NStackTraceElement element in nException.StackTrace)
				{
					writer.WriteLine(element);
				}
			}
			if (nException.RennetorError)
			{
				CsServerException exception;
				// A license exception takes precedence even when application method errors are
				// present.
				if (nException is NLicenseException)
				{
					exception = new CsServerLicenseException(nException.Message, nException.ServerFlExceptionClass, nException.MessageResource, sb.ToString(),
						((NLicenseException)nException).Details.ToArray());
				}
				else if (nException.ApplicationMethodErrors.Count > 0)
				{
					exception = new CsServerMethodException(nException.Message, nException.ServerFlExceptionClass, nException.MessageResource, sb.ToString());
					foreach (NApplicationMethodError error in nException.ApplicationMethodErrors)
					{
						((CsServerMethodException) exception).AddInfo(error.Title, error.EntityPath, error.Node, error.Tooltip, error.ClassName, error.Method, error.Line);
					}
				}
				else
				{
					exception = new CsServerException(nException.Message, nException.ServerFlExceptionClass, nException.MessageResource, sb.ToString());
					
				}		

				// Messages keep the server's order, each with its parameter pairs.
				for (int i = 0; i < nException.MessageList.Count; i++)
				{
					exception.AppendMessage(nException.MessageList[i].Message, nException.MessageList[i].ParameterPairs.ToArray());
				}
				exception.ExitOnClose = nException.ForceClose;
				exception.MessageUrl = nException.MessageUrl;

				return exception;
			} 
			else 
			{
				return new UnexpectedServerException(nException.Message, sb.ToString())
				                                                           {
				                                                           	HasLogFile = nException.HasLogFile,
				                                                           	OutOfMemory = nException.OutOfMemory
				                                                           };
			}
		}
	}
}
