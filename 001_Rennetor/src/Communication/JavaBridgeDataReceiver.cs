/*
 * Reads length-prefixed messages from a named pipe on a loop that never ends. Each message is a
 * 4-byte length followed by that many bytes, and each is passed to the current CommandManager.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Net.WebSockets;

using JavaBridge;
using Rennetor.NData;
using Rennetor.Util;

namespace Rennetor.Communication
{
	/// <summary>
	/// Receives messages from the Java Bridge
	/// </summary>
	public class JavaBridgeDataReceiver
	{
		static int BUFSIZE = 16384;
		
		NamedPipeServerStream pipeServer;
		
		/// <summary>
		/// Settable so that a later command manager can take over the shared receiver.
		/// </summary>
		public JavaBridgeCommandManager CommandManager {private get; set;}
		
		public JavaBridgeDataReceiver(string pipeName, JavaBridgeCommandManager commandManager)
		{
			CommandManager = commandManager;
			pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1);
		}
		
		public void StartPipeServer() {
			BinaryReader reader = null;
			while (true) {
				try {
					if (!pipeServer.IsConnected) {
						// Waits for a client, then builds a new buffered reader, because the old
						// one belongs to the previous connection.
						pipeServer.WaitForConnection();
			            BufferedStream bufferedStream = new BufferedStream(pipeServer, BUFSIZE);
			            reader = new BinaryReader(bufferedStream);
					}
		            int len = reader.ReadInt32();
		            CommandManager.DataReceived(reader.ReadBytes(len));
		        } catch (EndOfStreamException) {
		        	// The writer closed the pipe, so the server disconnects and the next pass
		        	// waits for a new connection.
		        	pipeServer.Disconnect();
		        } catch (Exception e) {
		        	// Other errors are reported, and the loop goes on reading from the same
		        	// connection.
		        	CommandManager.ReceiveExceptionOccurred(e);
		        }
			}
		}
	}
}
