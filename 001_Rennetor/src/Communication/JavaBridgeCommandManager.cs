using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;

using JavaBridge;

using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Util;
using Rennetor.Logging;

namespace Rennetor.Communication
{
    /// <summary>
	/// Permits communication via a JavaBridge class.
	/// This class uses named pipes.
	/// </summary>
	public class JavaBridgeCommandManager : ChannelBasedCommandManager
    {
    	private static JavaBridgeDataReceiver dataReceiver;
		private static NamedPipeServerStream dataSender;
		
		private readonly object syncLock = new Object();
    	
		public JavaBridgeCommandManager(ICommandAnswerHandler[] answerHandlers, IClientBlocker clientBlocker,
			ICommunicationErrorHandler communicationErrorHandler, bool debug, bool devPlugins)
			: base(true, answerHandlers, clientBlocker, communicationErrorHandler)
		{
			if (dataReceiver == null) {
				int pid = Process.GetCurrentProcess().Id;
				string pipe = "comsolpipe" + pid;
				dataReceiver = new JavaBridgeDataReceiver(pipe + "server2client", this);
				Thread t = new Thread(new ThreadStart(dataReceiver.StartPipeServer));
				t.IsBackground = true;
				t.Start();
				dataSender = new NamedPipeServerStream(pipe + "client2server", PipeDirection.Out, 1);
				SystemUtil.SetProperty("cs.tmpdir", SystemUtil.GetTempDir());
				InitBridge(pipe, debug, devPlugins);
			} else {
				dataReceiver.CommandManager = this;
			}
			
			InitializeConnection(ClientType.DESKTOP);
		}
		
		private void InitBridge(string pipeName, bool debug, bool devPlugins) {
			string root = SystemUtil.GetCsRoot();
			Assembly exeAssembly = Assembly.GetAssembly(GetType());
		    string exeDir = Path.GetDirectoryName(exeAssembly.Location);
			List<string> properties = new List<string>();
			foreach (string key in SystemUtil.GetPropertiesKeys()) {
		    	properties.Add("-D" + key + "=" + SystemUtil.GetProperty(key));
		    }
		    JavaBridge.JavaBridge.Initialize(root, exeDir, pipeName, properties, debug, devPlugins);
		}
		
		/// <summary>
		/// Before calling a JavaBridge instance we only need to ensure that its pipe instance is up and running
		/// </summary>
		protected override void WaitUntilConnected() {
		    if (!dataSender.IsConnected) {
		        dataSender.WaitForConnection();
		    }
		}
		
		protected override void SendMessage(byte[] bytes, int length) {
		    byte[] lenBytes;
		    lock (syncLock)
		    {
		    	lenBytes = BitConverter.GetBytes(length);
		        dataSender.Write(lenBytes, 0, lenBytes.Length);
		        dataSender.Write(bytes, 0, length);
		    }
		}
		
    	public void DataReceived(byte[] data) {
    		HandleReceivedMessage(data);
    	}
		
    	public void ReceiveExceptionOccurred(Exception e) {
    		HandleChannelException(e);
    	}

		/// <summary>
		/// No-op. The lifespan of this service is the same as the lifespan of the Desktop.
		/// </summary>
		public override void Close() {}

		/// <summary>
		/// This Bridge is not talking to a process, so no information is missing even if the channel was lost.
		/// </summary>
		protected override void ServerClose() {}

		/// <summary>
		/// Throws an exception that closes the program
		/// </summary>
		/// <param name="initFailMsg"></param>
		protected override void ThrowInitFailException(string initFailMsg)
		{
			CsException e = new CsException("Fatal_error_when_starting_program");
			if(initFailMsg.Length > 0)
			{
				e.AppendMessage("#" + initFailMsg);
			}
			e.AppendMessage("For_details_see_the_log_file_in_COMSOLs_preferences_folder");
			e.ExitOnClose = true;
			throw e;
		}
	}
}
