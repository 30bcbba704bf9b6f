/*
 * Carries commands, answers and attachments over a message channel that subclasses supply through
 * SendMessage, WaitUntilConnected and ServerClose; subclasses pass each received message to
 * HandleReceivedMessage. Every message starts with a 4-byte type code written by BitConverter in
 * platform byte order, and strings are a 4-byte UTF-8 byte count followed by the bytes. A
 * command's handler is registered under its command ID before sending. The receive path finds the
 * handler again by that ID, collects partial answers and attachment blocks, and completes it.
 * InitializeConnection and IsServerLocked block on events that the receive path sets, so replies
 * have to be handled on a thread other than the caller's.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xaml;

using Rennetor.Util;
using Rennetor.Command;
using Rennetor.Communication.Util;
using Rennetor.Logging;
using Rennetor.NData;

namespace Rennetor.Communication
{
	/// <summary>
	/// Interprocess communication based on a channel not specified in this class.
	/// An incoming message is chunked into blocks of maximum length BLOCKSIZE.
	/// </summary>
	public abstract class ChannelBasedCommandManager : BridgeCommandManager
    {
		/// <summary>
		/// 1 MB
		/// </summary>
		public const int BLOCKSIZE = 1000 * 1000;
		
		/// <summary>
		/// Codes this side sends to open the session and to carry a command and its attachment
		/// blocks.
		/// </summary>
		private const int INITIALIZE_CONNECTION = 1;
		private const int CLIENT_COMMAND = 2;
		private const int CLIENT_COMMAND_ATTACHMENT = 3;
		
		/// <summary>
		/// These codes are followed by a command ID, which HandleReceivedMessage reads for every
		/// code it does not treat as a control message.
		/// </summary>
		private const int PARTIAL_ANSWER = 10;
		private const int ANSWER = 11;
		private const int ANSWER_ATTACHMENT = 12;
		
		private const int SERVER_COMMAND = 13;
		private const int SERVER_COMMAND_ATTACHMENT = 14;
		
		private const int SERVICE_ANSWER = 15;

		/// <summary>
		/// Control codes; apart from ATTACHMENT_FAILURE, which this side sends with a command ID,
		/// they are handled without reading one.
		/// </summary>
		private const int ATTACHMENT_FAILURE = 100;
		private const int SERVER_INIT_FAILURE = 101;
		private const int SERVER_INIT_OK = 102;
		private const int SERVICE_INIT_OK = 103;
		private const int SERVICE_FAILURE = 104;

		/// <summary>
		/// CHECK_SERVER_LOCKED is sent by this side; CHECK_ALIVE arrives from the server and is
		/// echoed back unchanged.
		/// </summary>
		private const int CHECK_SERVER_LOCKED = 110;
		private const int SERVER_LOCKED = 111;
		private const int SERVER_NOT_LOCKED = 112;
		private const int CHECK_ALIVE = 120;
		private const int SESSION_MISSING = 121;
		
		/// <summary>
		/// Null after an init reply means success; any string, including an empty one, makes
		/// InitializeConnection call ThrowInitFailException.
		/// </summary>
		private string initFailMsg;
		/// <summary>
		/// Set by any of the four init replies. It is never reset here, so only the first
		/// InitializeConnection call waits on it.
		/// </summary>
		private ManualResetEvent initEvent = new ManualResetEvent(false);
		private ManualResetEvent checkLockEvent = new ManualResetEvent(false);
		private bool serverLockReply;
		
		/// <summary>
		/// True when the init reply was SERVICE_INIT_OK or SERVICE_FAILURE; InitializeConnection
		/// then reports ClientType.SERVICECLIENT.
		/// </summary>
		private bool serviceReply;

		/// <summary>
		/// Filled by handleServiceAnswer from service answers under keys such as availableServers
		/// and currentServerUri.
		/// </summary>
		private Dictionary<string, object> sessionInfo = new Dictionary<string, object>();
		
		/// <summary>
		/// Stays null until a GETSESSION_INFO_OPID answer arrives. After that it refers to the same
		/// dictionary, so later service answers show through it.
		/// </summary>
		public Dictionary<string, object> SessionInfo { get; private set; }

		/// <summary>
		/// Handlers for commands sent from this side, keyed by CommandID. They are removed once the
		/// answer and all attachments are in, or when handling a message for them fails.
		/// </summary>
		protected IDictionary<int, CommandHandler> outgoingCommandHandlers = new ConcurrentDictionary<int, CommandHandler>();
		private IDictionary<int, CommandHandler> incomingCommandHandlers = new ConcurrentDictionary<int, CommandHandler>();
		/// <summary>
		/// PARTIAL_ANSWER chunks collected per command ID until the ANSWER message completes the
		/// text.
		/// </summary>
		private IDictionary<int, MemoryStream> partialAnswers = new ConcurrentDictionary<int, MemoryStream>();

		/// <summary>
		/// Serializes the shared AnswerCache lookup and XAML parsing in handleCommandAnswer.
		/// </summary>
		private readonly object SyncLock = new Object();

		/// <summary>
		/// Reads answers creating only the answer types and the plain values, arrays and lists they hold
		/// </summary>
		private static readonly XamlSchemaContext AnswerSchema = new AnswerSchemaContext();

		/// <summary>
		/// Schema context that resolves a type only if it is in CommandAnswer's assembly and
		/// namespace, in ArrayExtension's assembly and namespace, primitive, string, or generic in
		/// the List&lt;&gt; namespace. For any other type it returns null, so the reader cannot map
		/// that name to a CLR type.
		/// </summary>
		private class AnswerSchemaContext : XamlSchemaContext
		{
			protected override XamlType GetXamlType(string xamlNamespace, string name, params XamlType[] typeArguments)
			{
				XamlType type = base.GetXamlType(xamlNamespace, name, typeArguments);
				Type t = type == null ? null : type.UnderlyingType;
				return t != null && (t.Assembly == typeof(CommandAnswer).Assembly && t.Namespace == typeof(CommandAnswer).Namespace
					|| t.Assembly == typeof(System.Windows.Markup.ArrayExtension).Assembly && t.Namespace == typeof(System.Windows.Markup.ArrayExtension).Namespace
					|| t.IsPrimitive || t == typeof(string) || t.IsGenericType && t.Namespace == typeof(List<>).Namespace) ? type : null;
			}
		}

		public ChannelBasedCommandManager(bool singleProcess, ICommandAnswerHandler[] answerHandlers, IClientBlocker clientBlocker,
			ICommunicationErrorHandler communicationErrorHandler)
			: base(singleProcess, answerHandlers, clientBlocker, communicationErrorHandler)
		{}

		/// <summary>
		/// Receives the server's failure text, which may be empty, after the init wait ends with a
		/// failure.
		/// </summary>
		protected abstract void ThrowInitFailException(string initFailMsg);

		/// <summary>
		/// Intended to be overridden, e.g. by pipe-based classes,
		/// for which the callback function must not be invoked until
		/// the pipe has been connected.
		/// </summary>
		protected abstract void WaitUntilConnected();

		/// <remarks>Must be overridden by concrete implementation</remarks>
		protected abstract void SendMessage(byte[] bytes, int len);

		/// <summary>
		/// Sends INITIALIZE_CONNECTION with the platform name and the client type's text, then
		/// blocks until one of the init replies arrives.
		/// </summary>
		protected ClientType InitializeConnection(ClientType clientType)
		{
			// Cleared first so that a result from an earlier attempt cannot decide this one.
			initFailMsg = null;
			serviceReply = false;
			
			// Calls to WaitUntilConnected are needed in places where connection is not instant, e.g. to give some time for named pipes to be set up:
			WaitUntilConnected();

			MemoryStream stream = new MemoryStream();
			writeInt(stream, INITIALIZE_CONNECTION);
			writeString(stream, "WINDOWS");
			writeString(stream, clientType + "");
			send(stream);
			
			initEvent.WaitOne();
			
			if (initFailMsg != null)
			{
				ThrowInitFailException(initFailMsg);
			}

			clientType = serviceReply ? ClientType.SERVICECLIENT : clientType;
			
			return clientType; 
		}

		public override bool IsServerLocked()
		{
			MemoryStream stream = new MemoryStream();
			writeInt(stream, CHECK_SERVER_LOCKED);
			// Reset before sending so that a signal left over from an earlier call cannot release
			// the wait before this call's reply arrives.
			checkLockEvent.Reset();
			send(stream);
			
			checkLockEvent.WaitOne();
			
			return serverLockReply;
		}

		/// <summary>
		/// Run a client-originated command
		/// </summary>
		protected override void SendCommand(OutgoingCommandHandler commandHandler)
		{	
			// Registered before sending so that a fast answer already finds its handler;
			// IDictionary.Add throws if the ID is already registered.
			outgoingCommandHandlers.Add(commandHandler.Command.CommandID, commandHandler);
			
			// Calls to WaitUntilConnected are needed in places where connection is not instant, e.g. to give some time for named pipes to be set up:
			WaitUntilConnected();

			// Room for one full attachment block plus headers, so that the reused buffer rarely
			// grows.
			MemoryStream stream = new MemoryStream(BLOCKSIZE + 1000);
			writeInt(stream, CLIENT_COMMAND);
			string[] attachments = commandHandler.Command.Attachments;
			// The first message carries only the attachment count and the command text; attachment
			// data follows in separate CLIENT_COMMAND_ATTACHMENT messages.
			writeInt(stream, attachments.Length);
			writeString(stream, commandHandler.Command.ToCommandString());
			send(stream);

			// Handle any attachments
			if (attachments.Length > 0)
			{
				writeInt(stream, CLIENT_COMMAND_ATTACHMENT);
				writeInt(stream, commandHandler.Command.CommandID);
				// After send resets the stream, this header is 8 bytes: the type code and the
				// command ID.
				long streamLengthAfterCommandID = stream.Length;
				foreach (string attachmentID in attachments)
				{
					byte[] bytes;
					do
					{
						try
						{
							bytes = commandHandler.Command.GetAttachmentBlock(attachmentID, BLOCKSIZE);
						}
						catch (Exception e)
						{
							// Any partly built attachment message is dropped, and the server is
							// told by ATTACHMENT_FAILURE that this command's attachments will not
							// complete.
							stream.SetLength(0);
							writeInt(stream, ATTACHMENT_FAILURE);
							writeInt(stream, commandHandler.Command.CommandID);
							send(stream);
							throw e;
						}

						// If this attachment could not fit then collect this attachment and 
						// start a new send buffer with a new command
						if (stream.Length + bytes.Length - streamLengthAfterCommandID > BLOCKSIZE)
						{
							// Marker 1 closes this message before a new one is started. Example:
							// at length 700,008 with a 400,000-byte block, 700,008 + 400,000 - 8 =
							// 1,100,000, which exceeds BLOCKSIZE, so the current message is sent
							// first.
							stream.WriteByte((byte)1);
							send(stream);
							writeInt(stream, CLIENT_COMMAND_ATTACHMENT);
							writeInt(stream, commandHandler.Command.CommandID);
						}

						// Each entry is marker 0, the attachment ID string, a length and the
						// bytes. The loop ends after writing a zero-length block, which marks the
						// end of that attachment.
						stream.WriteByte((byte)0);
						writeString(stream, attachmentID);
						writeInt(stream, bytes.Length);
						stream.Write(bytes, 0, bytes.Length);
					} while (bytes.Length > 0);
				}
				// Terminate the transmission
				stream.WriteByte((byte)1);
				// The trailing marker 1 ends the last attachment message.
				send(stream);
			}
		}

		private void send(MemoryStream stream)
		{
			// GetBuffer can be longer than the data, so the real length is passed. Clearing the
			// stream afterwards lets callers reuse it for the next message.
			SendMessage(stream.GetBuffer(), (int) stream.Length);
			stream.SetLength(0);
		}
		/// <summary>
		/// Reads the type code and handles control replies directly. For every other code it reads
		/// a command ID and passes the rest of the message to the partial-answer, answer or
		/// attachment paths.
		/// </summary>
		protected void HandleReceivedMessage(byte[] data)
		{
			int position = 0;
			CommandHandler commandHandler = null;
			int cmdID = 0;
			// Set only when the message concerns an outgoing command, so that the catch block can
			// drop that handler after a failure.
			IDictionary<int, CommandHandler> lastCommandHandlers = null;
			try
			{
				int type = readInt(data, position, out position);
				switch (type)
				{
					//Answer to the init call
					case SERVER_INIT_OK:
						serviceReply = false;
						initEvent.Set();
						break;

					case SERVER_INIT_FAILURE:
						serviceReply = false;
						initFailMsg = readString(data, position, out position);
						// An empty string still marks failure, because InitializeConnection checks
						// only for null.
						if (initFailMsg == null) initFailMsg = "";
						initEvent.Set();
						break;

					//Answer to check server state
					case SERVER_LOCKED:
						{
							serverLockReply = true;
							checkLockEvent.Set();
							break;
						}
					case SERVER_NOT_LOCKED:
						{
							serverLockReply = false;
							checkLockEvent.Set();
							break;
						}
					//When the server polls the client
					case CHECK_ALIVE:
						{
							//Just respawn what has been sent
							MemoryStream stream = new MemoryStream(4);
							writeInt(stream, CHECK_ALIVE);
							send(stream);
							break;
						}
					//When the session is lost, try restart
					case SESSION_MISSING:
						{
							// The session is gone on the server side, so the subclass decides how
							// to close or restart.
							ServerClose();
							break;
						}
						
					case SERVICE_INIT_OK:
						serviceReply = true;
						initEvent.Set();
						break;
						
					case SERVICE_FAILURE:
						serviceReply = true;
						initFailMsg = readString(data, position, out position);
						// A fallback message is used when the server sends none, because null
						// would otherwise read as success.
						if (initFailMsg == null) initFailMsg = "Service not supported by WPF GUI";
						initEvent.Set();
						break;
						
					default:
						cmdID = readInt(data, position, out position);
						switch (type)
						{
							case PARTIAL_ANSWER:
								// This chunk only extends the buffer; no handler is touched until
								// ANSWER arrives.
								appendPartialAnswer(data, position, cmdID);
								break;

							case ANSWER:
								if (outgoingCommandHandlers.ContainsKey(cmdID)) {
									lastCommandHandlers = outgoingCommandHandlers;
									commandHandler = outgoingCommandHandlers[cmdID];
								}
								handleCommandAnswer(cmdID, data, position, outgoingCommandHandlers);
								break;

							case ANSWER_ATTACHMENT:
								if (outgoingCommandHandlers.ContainsKey(cmdID)) {
									lastCommandHandlers = outgoingCommandHandlers;
									commandHandler = outgoingCommandHandlers[cmdID];
								}
								handleAttachment(cmdID, data, position, outgoingCommandHandlers);
								break;

							case SERVER_COMMAND:
								// A handler for a server-originated command is created here and
								// registered before its answer text is parsed.
								commandHandler = new IncomingCommandHandler(this);
								incomingCommandHandlers.Add(cmdID, commandHandler);
								handleCommandAnswer(cmdID, data, position, incomingCommandHandlers);
								break;

							case SERVER_COMMAND_ATTACHMENT:
								if (incomingCommandHandlers.ContainsKey(cmdID))
									commandHandler = incomingCommandHandlers[cmdID];
								handleAttachment(cmdID, data, position, incomingCommandHandlers);
								break;
								
							case SERVICE_ANSWER:
								if (outgoingCommandHandlers.ContainsKey(cmdID)) {
									lastCommandHandlers = outgoingCommandHandlers;
									commandHandler = outgoingCommandHandlers[cmdID];
								}
								handleCommandAnswer(cmdID, data, position, outgoingCommandHandlers);
								break;

							default:
								throw new Exception("Unknown message type.");
						}
						break;
				}
			}
			catch (Exception e)
			{
				// Drops the outgoing handler so that it is not completed later; the error is then
				// passed on with whichever handler was found.
				if (lastCommandHandlers != null && lastCommandHandlers.ContainsKey(cmdID))
					lastCommandHandlers.Remove(cmdID);
				HandleCommunicationError(e, commandHandler);
			}
		}

		/// <summary>
		/// Builds a CommandAnswer from the text of this message, joined to any buffered partial
		/// chunks, and attaches it to the handler. The handler is completed at once only if it
		/// already reports AttachmentsStored; otherwise handleAttachment completes it later.
		/// </summary>
		private void handleCommandAnswer(int cmdID, byte[] data, int position, IDictionary<int, CommandHandler> commandHandlers)
		{
			Rennetor.Util.TimerGroup timers = new TimerGroup("handleCommandAnswer");
			int nAttachments = readInt(data, position, out position);
			// If chunks were buffered, this message's text is appended in the same length-prefixed
			// form and the whole buffer is decoded as UTF-8.
			MemoryStream partialAnswer = partialAnswers.ContainsKey(cmdID) ? partialAnswers[cmdID] : null;
			string partAnswerStr = null;
			if (partialAnswer != null)
			{
				appendPartialAnswer(data, position, cmdID);
				partialAnswers.Remove(cmdID);
				partAnswerStr = stringFromBytes(partialAnswer.GetBuffer(), 0, (int)partialAnswer.Length);
			} 
			else
			{
				partAnswerStr = readString(data, position, out position);
			}
			CommandAnswer answer;
			lock (SyncLock)
			{
				AnswerCache cache = AnswerCache.GetInstance();
				answer = cache.Get(partAnswerStr);
				if (answer == null)
				{
					// Parsed through AnswerSchema so that only the allowed types are created; a
					// result that is not a CommandAnswer becomes null and leads to the "Received
					// unknown string." exception below.
					answer = XamlServices.Load(new XamlXmlReader(System.Xml.XmlReader.Create(new StringReader(partAnswerStr)), AnswerSchema)) as CommandAnswer;
					if (answer != null)
						cache.Add(partAnswerStr, answer);
				}
				// Each handler receives a copy rather than the cached object itself.
				answer = answer?.GetCopy();
			}
			if (answer != null)
			{
				if (commandHandlers.ContainsKey(cmdID))
				{
					CommandHandler commandHandler = commandHandlers[cmdID];
					commandHandler.NAttachments = nAttachments;
					commandHandler.Answer = answer;
					if (commandHandler.AttachmentsStored)
					{
						commandHandlers.Remove(cmdID);
						commandHandler.HandleAnswer();
					}
				} 
				else 
				{
					throw new Exception("Unknown command ID: " + cmdID);
				}
			}
			else
			{
				throw new Exception("Received unknown string.");
			}
			timers.Stop();
			timers.Description = $"({partAnswerStr.Length} bytes, {nAttachments} attachments)";
			TimerUtil.GetInstance().UpdateLog(timers);
		}

		/// <summary>
		/// Reads entries until the data ends, each made of an attachment index, a length and that
		/// many bytes. Every block is stored on the handler, and the handler is removed and
		/// answered once it reports AttachmentsStored.
		/// </summary>
		private void handleAttachment(int id, byte[] data, int position, IDictionary<int, CommandHandler> commandHandlers)
		{
			while (position < data.Length)
			{
				int attachmentIndex = readInt(data, position, out position);
				int dataBlockLength = readInt(data, position, out position);
				byte[] dataBlock = new byte[dataBlockLength];
				System.Array.Copy(data, position, dataBlock, 0, dataBlock.Length);
				position += dataBlockLength;
				if (commandHandlers.ContainsKey(id))
				{
					CommandHandler commandHandler = commandHandlers[id];
					commandHandler.StoreAttachment(attachmentIndex, dataBlock);
					if (commandHandler.AttachmentsStored)
					{
						commandHandlers.Remove(id);
						commandHandler.HandleAnswer();
					}
				}
				else
				{
					throw new Exception("Unknown command ID: " + id);
				}
			}
		}

		protected void HandleChannelException(Exception e)
		{
			Logger.Log("Communication exception: " + e.Message);
		}

		
		/// <summary>
		/// Appends one length-prefixed chunk to the command's buffer and creates the buffer on the
		/// first chunk.
		/// </summary>
		private void appendPartialAnswer(byte[] data, int position, int cmdID)
		{
			MemoryStream existingData;
			if (partialAnswers.ContainsKey(cmdID))
			{
				existingData = partialAnswers[cmdID];
			}
			else
			{
				existingData = new MemoryStream(BLOCKSIZE);
				partialAnswers.Add(cmdID, existingData);
			}
			int length = readInt(data, position, out position);
			existingData.Write(data, position, length);
		}

		private void writeInt(MemoryStream stream, int value) 
		{
			byte[] bytes = BitConverter.GetBytes(value);
			stream.Write(bytes, 0, bytes.Length);
		}

		private void writeString(MemoryStream stream, string value) 
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			writeInt(stream, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Returns the value at position and sets newPosition 4 bytes further on, so that calls can
		/// be chained through one position variable.
		/// </summary>
		private int readInt(byte[] data, int position, out int newPosition)
		{
			int value = BitConverter.ToInt32(data, position);
			newPosition = position + 4;
			return value;
		}

		/// <summary>
		/// Example: the bytes 03 00 00 00 followed by "abc" give "abc", and newPosition moves 7
		/// bytes ahead.
		/// </summary>
		private string readString(byte[] data, int position, out int newPosition)
		{
			int strPos;
			int strLen = readInt(data, position, out strPos);
			string value = stringFromBytes(data, strPos, strLen);
			newPosition = strPos + strLen;
			return value;
		}

		private string stringFromBytes(byte[] data, int strPos, int strLen)
		{
			return Encoding.UTF8.GetString(data, strPos, strLen);
		}

		protected abstract void ServerClose();
		
		/// <summary>
		/// Permits to handle answers to service commands at the command manager level
		/// </summary>
		/// <param name="answer"></param>
		public void handleServiceAnswer(CommandAnswer answer) {
			// A missing answer is reported as a communication failure.
			if (answer == null) {
				Exception e = new Exception("Server_communication_failure");
				throw e;
			}
			// Only SUCCESS is processed further, by the JSON operationid; the other answer types
			// become CsException.
			switch (answer.ServiceAnswerEnumValue()) {
				case ServiceAnswerType.SUCCESS:
					Dictionary<String,Object> jsonMap = JSONConverter.fromJSON(answer.Jsonmap);
					int operationID = Int32.Parse((String)jsonMap["operationid"]);
						switch (operationID)
						{
							case ServiceCommand.START_DOC_SERVER_COMMAND:
							case ServiceCommand.GET_DOC_SERVER_STATUS:
							case ServiceCommand.STOP_DOC_SERVER_COMMAND:
							case ServiceCommand.GET_RENNETOR_SERVER_STATUS:
							case ServiceCommand.STOP_RENNETOR_SERVER_COMMAND:
							case ServiceCommand.GET_USER_INFO:
							case ServiceCommand.GET_USER_INFO_ALL_USERS:
							break;
							// Adds one server and its description, or "Description missing", to
							// the lists set up by an earlier session-info answer.
							case ServiceOperationID.GETSERVERLIST_OPID:
								if (jsonMap.Keys.Contains("uri")) {
									string uri = (String)jsonMap["uri"];
									try {
										((List<String>)this.sessionInfo["availableServers"]).Add(uri);
										if (jsonMap.Keys.Contains("description")) {
											((List<String>)this.sessionInfo["availableServerDescriptions"]).Add((String)jsonMap["description"]);
										} else {
											((List<String>)this.sessionInfo["availableServerDescriptions"]).Add("Description missing");
										}
									} catch (CsException) {
									}
								}
							break;
							case ServiceOperationID.GETSESSION_INFO_OPID:
								// Rebuilds the session data from scratch. Non-string entries in
								// the server and description arrays are skipped, and a non-list
								// value counts as empty.
								this.sessionInfo.Clear();
								this.sessionInfo.Add("canRedirect", "TRUE".Equals(jsonMap["canredirect"]));
								this.sessionInfo.Add("canTunnel", "TRUE".Equals(jsonMap["cantunnel"]));
								this.sessionInfo.Add("availableServers", new List<String>());
								this.sessionInfo.Add("availableServerDescriptions", new List<String>());
								
								List<Object> servers = jsonMap["availableservers"] is List<Object> ? (List<Object>)jsonMap["availableservers"] : new List<Object>();
								foreach(Object o in servers) {
									if (o is String) {
										((List<String>)this.sessionInfo["availableServers"]).Add((string)o);
									}
								}
								
								List<Object> descriptions= jsonMap["availableserverdescriptions"] is List<Object> ? (List<Object>)jsonMap["availableserverdescriptions"] : new List<Object>();
								foreach(Object o in descriptions) {
									if (o is String) {
										((List<String>)this.sessionInfo["availableServerDescriptions"]).Add((string)o);
									}
								}
								
								if (jsonMap.Keys.Contains("applications")) {
									this.sessionInfo.Add("availableApplications", (jsonMap["applications"] is Dictionary<String, Object> ? (Dictionary<String, Object>)jsonMap["applications"] : new Dictionary<String, Object>()));
								}
								this.sessionInfo.Add("currentServerUri", jsonMap["currentserveruri"] is String ? (String)jsonMap["currentserveruri"] : null);
								this.SessionInfo = this.sessionInfo;
							break;
							case ServiceOperationID.SETSERVER_OPID:
								if (this.sessionInfo.ContainsKey("currentServerUri")) {
									this.sessionInfo["currentServerUri"] = jsonMap["uri"];
								} else {
									this.sessionInfo.Add("currentServerUri", jsonMap["uri"]);
								}
							break;
							case ServiceCommand.ADMIN_COMMAND:
								int subCommand = Int32.Parse((string)jsonMap["subcommandid"]), 
								transmittedUpTo= Int32.Parse((string)jsonMap["command_target"]);
							break;
							case ServiceOperationID.UPLOAD_FILE_OPID:
								if (jsonMap == null) break;
								// The key is removed first because Dictionary.Add throws on an
								// existing key.
								if (this.sessionInfo.ContainsKey("uploadedApplicationId")) {
									this.sessionInfo.Remove("uploadedApplicationId");
								}
								this.sessionInfo.Add("uploadedApplicationId", jsonMap["applicationid"]);
							break;
							// An operationid not listed here is rejected as an unknown command.
							default:
								throw new CsException("Unknown command");
						}
				break;
				case ServiceAnswerType.UNAUTHORIZED:
					CsException eau= new CsException("Not_authorized");
					throw eau;
				case ServiceAnswerType.FAILURE:
					CsException ef = new CsException("Server_command_failed");
					throw ef;
				default:
				CsException ee = new CsException("Undefined service response");
				throw ee;
			}
		}
	}
}
