using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
namespace Rennetor.Command
{

	/// <summary>
	/// A BridgeCommand instance provides for encapsulating a command that can be sent through the
	/// BridgedConnection to either the Server or Client side
	/// </summary>
	/// <seealso cref="Rennetor.Communication.IBridgeMessageResponder"/>
	/// <seealso cref="Rennetor.Communication.BridgedConnection"/>
	/// <seealso cref="BridgedConnection#runAndWait(BridgeCommand, IRunAndWaitResponder)"/>
	/// <seealso cref="BridgedConnection#send(BridgeCommand)"/>
	public class BridgeCommand
	{

		/// <summary>
		/// COMMAND NAMES SHOULD BE LISTED IN ALPHABETICAL ORDER!
		/// 
		/// Command names corresponds to the id of the command. For each command which can be sent
		/// back and forth between the server and client two classes are needed, 
		/// (one which has a IBridgeMessageResponder lookup and one that actually implements the the command).
		/// </summary>
		public enum CommandType : int
		{

			ABORTEDCONNECT = 0,
			ACTIVATEVIEW,
			ADDRECORDING,
			APIMETHOD,
			APITESTMETHOD,
			APIUTILMETHOD,
			APPENDLOG,
			AUTHENTICATE,
			CADADDIN,
			CADADDINRESPONSE,
			CADOPERATIONREPLY,
			CLEARCONFLICTS,
			CLIPBOARDRESPONSE,
			CLIPBOARDIMAGERESPONSE,
			CODECOMPILATION,
			CODECOMPLETION,
			CODETOOLTIP,
			CONFLICTNOTREQUEST,
			CONFLICTREFRESH,
			CONNECT,
			DESKTOP,
			DIALOGRESPONSE,
			DISCONNECTGRAPHICS,
			DISPOSE,
			DOCUMENTATIONSERVERSTARTED,
			DOWNLOADMODELS,
			DRAGDROP,
			EXIT,
			FILETRANSFER,
			FORMEDITOR,
			FORMEDITORDOUBLECLICK,
			FORMEDITORGRIDCHANGE,
			FORMEDITORLEAVEGRID,
			FORMEDITORGRIDSELECT,
			FORMEDITORGRIDWIDTHHEIGHT,
			FORMEDITORCENTER,
			FORMEDITORSKETCH,
			GETACTIONSTATE,
			GETCONTEXTHELP,
			GETCONTEXTMENU,
			GETPREFERENCE,
			GETSECTION,
			GETTEXTFIELD,
			GETWIDGET,
			GOTOMETHOD,
			GOTOPANE,
			HIDEDIALOGVIEW,
			INITIALIZE,
			INITIALIZE_BASIC,
			INITIALIZE_GRAPHICS,
			INITIALIZE_PREFS,
			INITIALIZE_SYSTEM_PROPS,
			INITX,
			KEYBOARDACCELERATOR,
			LEAVEFULLWINDOWMODE,
			LISTITERATORCSHARP,
			METHODEDITOR,
			METHODEDITOROPEN,
			METHODEDITORUNDOCHANGE,
			MODELDATA,
			MODELREPLACED,
			NEWSECONDARYWINDOW,
			NON_BLOCKING_RENDERER_MESSAGE,
			OPENCLOSEVIEW,
			OPENLOGFILE,
			OPENMODEL,
			PARSE,
			PERSPECTIVE,
			POSTINITIALIZE,
			POSTINITIALIZE_BASIC,
			PROGRESS,
			REFRESHHELP,
			RENDERERMESSAGE,
			RENDERERCANVASMESSAGE,
			RESPONSE,
			UPDATEDESKTOPMENU,
			RUNACTION,
			RUNTESTMETHOD,
			SAVEPREFERENCES,
			SERVICE,
			SETCONTEXT,
			SETEXPANDED,
			SETPREFERENCE,
			TESTGUI,
			TESTRUNAPPLICATION,
			TESTUTIL,
			VIEWSHOWN,
			WIDGETCHANGE,
			WIDGETDATA,
			WIDGETDISPLAYTABLECHANGE,
			WIDGETFOCUS,
			WIDGETKEY,
			WIDGETMOUSE,
			WIDGETTABLECHANGE,
			WIDGETTREECHANGE,
			WINDOWSIZE,
			XDATA,
			XDOCGEN,
			XPLAYER,
			XREFRESHSECTIONMENU,
			XREFRESHWIDGETMENU,
			XSELECT,
			XSHOWHIDE,
			XTCDATA
		}

		/// <summary>
		/// This tag is embedded in the command string passed to the server when the client is desktop enabled </summary>
		protected const string DESKTOPTAG = "DesktopTag";

		/// <summary>
		/// Counter for commandIDs </summary>
		private static volatile int nextID = 0;

	    /// <summary>
	    /// The ID of this command </summary>
	    public int CommandID { get; private set; }

	    /// <summary>
	    /// The command name one of the ENUM values from BridgeCommand </summary>
	    public CommandType CommandName { get; protected set; }

	    /// <summary>
		/// The set of all attachments that will be sent with the command (i.e. a file transfer)
		/// </summary>
		public string[] Attachments
		{
			get
			{
				return attachments.ToArray();
			}
		}

		/// <summary>
		/// The returned value from the responder </summary>
		public NData.CommandAnswer Answer { get; set; }

	    /// <summary>
		/// Some commands, such as Server Log Messages are merged if there are multiple of them. This id is used to keep track of the merges type. For API users, log messages are only merged with other log messages. For a regular RENNETOR client, log messages, errors and warnings are all considered mergable events </summary>
		public int MessageMergeId { get; protected set; }

	    /// <summary>
		/// If another object needs to handle the return from this command, a reference to that object can
		/// be passed back
		/// </summary>
		public Communication.IRunAndWaitResponder Responder { get; set; }

		/// <summary>
		/// A list of all desktops that we should cancel queued server-to-client commands for, if this command will initiate the opening of a model (currently used for XTC/OpenModel messages during XMethod start)
		/// </summary>
		public List<string> BlockedDesktops { get; set; }

		/// <summary>
		/// This is used to designate that a command will open a model and that if we have queued server-to-client messages we should cancel them </summary>
		public virtual bool WillOpenNewDesktop
		{
				get
				{
					return false;
				}
		}

		/// <summary>
		/// A place to keep track of the parameters that we're adding to be sent across the bridge
		/// </summary>
		Dictionary<string, string[]> parameters = new Dictionary<string, string[]>();

		/// <summary>
		/// A list of attachments (identified via a tag String) to the command </summary>
		/// <seealso cref= Rennetor.Communication.BridgedConnection#send(String, BridgeCommand) </seealso>
		List<string> attachments = new List<string>();

		/// <summary>
		/// Instantiates a new BridgeCommand
		/// </summary>
	    /// <param name="commandType"> The type of command to declare for tracking within the code </param>
	    public BridgeCommand(CommandType commandType)
		{
			CommandID = System.Threading.Interlocked.Increment(ref nextID);
			CommandName = commandType;
			MessageMergeId = 0;
		}

		/// <summary>
		/// Adds a parameter to the command </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, string value)
		{
			parameters.Add(parameter, new string[]{value});
			return this;
		}

		/// <summary>
		/// Adds a String array parameter to the command </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, string[] value)
		{
			if (value == null)
			{
				value = new string[] {};
			}
			parameters.Add(parameter, value);
			return this;
		}

		/// <summary>
		/// Adds a string matrix parameter where each row can have a different length.
		/// </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, string[][] value)
		{
			if (value == null)
			{
				value = new string[][] {};
			}
			List<string> valuesList = new List<string>();
			valuesList.Add(value.Length.ToString());
			for (int i = 0; i < value.Length; i++)
			{
				valuesList.Add((value[i] != null ? value[i].Length : -1).ToString());
			}
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] != null)
				{
					for (int j = 0; j < value[i].Length; j++)
					{
						valuesList.Add(value[i][j]);
					}
				}
			}
			parameters.Add(parameter, valuesList.ToArray());
			return this;
		}

		/// <summary>
		/// Adds an integer matrix parameter where each row can have a different length.
		/// </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, int[][] value)
		{
			if (value == null)
			{
				value = new int[][] {};
			}
			List<string> valuesList = new List<string>();
			valuesList.Add(value.Length.ToString());
			for (int i = 0; i < value.Length; i++)
			{
				valuesList.Add((value[i] != null ? value[i].Length : -1).ToString());
			}
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] != null)
				{
					for (int j = 0; j < value[i].Length; j++)
					{
						valuesList.Add(value[i][j].ToString());
					}
				}
			}
			parameters.Add(parameter, valuesList.ToArray());
			return this;
		}

		/// <summary>
		/// Adds a double matrix parameter where each row can have a different length.
		/// </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, double[][] value)
		{
			if (value == null)
			{
				value = new double[][] {};
			}
			List<string> valuesList = new List<string>();
			valuesList.Add(value.Length.ToString());
			for (int i = 0; i < value.Length; i++)
			{
				valuesList.Add((value[i] != null ? value[i].Length : -1).ToString());
			}
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] != null)
				{
					for (int j = 0; j < value[i].Length; j++)
					{
						valuesList.Add(value[i][j].ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
				}
			}
			parameters.Add(parameter, valuesList.ToArray());
			return this;
		}

		/// <summary>
		/// Adds a boolean matrix parameter where each row can have a different length.
		/// </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, bool[][] value)
		{
			if (value == null)
			{
				value = new bool[][] {};
			}
			List<string> valuesList = new List<string>();
			valuesList.Add(value.Length.ToString());
			for (int i = 0; i < value.Length; i++)
			{
				valuesList.Add((value[i] != null ? value[i].Length : -1).ToString());
			}
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] != null)
				{
					for (int j = 0; j < value[i].Length; j++)
					{
						valuesList.Add(value[i][j].ToString().ToLower());
					}
				}
			}
			parameters.Add(parameter, valuesList.ToArray());
			return this;
		}

		/// <summary>
		/// Adds  double array parameter
		/// </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="Vals"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, double[][][] Vals)
		{
			int n;
			int i;
			int j;

			if (Vals == null)
			{
				Vals = new double[][][] {};
			}

			List<string> valuesList = new List<string>();

			valuesList.Add(Vals.Length.ToString());
			for (i = 0; i < Vals.Length; i++)
			{
				double[][] Va = Vals[i];

				valuesList.Add((Va != null ? Va.Length : -1).ToString());
				for (n = 0; Va != null && n < Va.Length; n++)
				{
					valuesList.Add((Va[n] != null ? Va[n].Length : -1).ToString());
					if (Va[n] != null)
					{
						for (j = 0;j < Va[n].Length;j++)
						{
							valuesList.Add(Va[n][j].ToString(System.Globalization.CultureInfo.InvariantCulture));
						}
					}
				}
			}

			parameters.Add(parameter, valuesList.ToArray());
			return this;
		}

		/// <summary>
		/// Adds a double[] parameter </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, double[] value)
		{
			string[] values;
			if (value == null)
			{
				values = new string[]{};
			}
			else
			{
				values = Util.CsArrayUtil.toString(value);
			}
			parameters.Add(parameter, values);
			return this;
		}

		/// <summary>
		/// Adds a double parameter </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, double value)
		{
			parameters.Add(parameter, new string[] {value.ToString(System.Globalization.CultureInfo.InvariantCulture)});
			return this;
		}

		/// <summary>
		/// Adds a boolean parameter </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, bool value)
		{
			parameters.Add(parameter, new string[] {value?"true":"false"});
			return this;
		}

		/// <summary>
		/// Adds an integer parameter </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, int value)
		{
			parameters.Add(parameter, new string[] {value.ToString()});
			return this;
		}

		/// <summary>
		/// Adds an integer[] parameter </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, int[] value)
		{
			string[] values;
			if (value == null)
			{
				values = new string[]{};
			}
			else
			{
				values = Util.CsArrayUtil.toString(value);
			}
			parameters.Add(parameter, values);
			return this;
		}

		/// <summary>
		/// Adds a boolean[] parameter </summary>
		/// <param name="parameter"> The parameter tag </param>
		/// <param name="value"> The parameter body </param>
		/// <returns> The BridgeCommand, to facilitate chained expressions </returns>
		public BridgeCommand AddParameter(string parameter, bool[] value)
		{
			string[] values;
			if (value == null)
			{
				values = new string[]{};
			}
			else
			{
				values = Util.CsArrayUtil.toString(value);
			}
			parameters.Add(parameter, values);
			return this;
		}

		/// <summary>
		/// Some commands can send an attachment, such as a file transfer. The command should record the tag associated with the attachment </summary>
		/// <param name="tag"> The tag to associated with an attachment </param>
		public BridgeCommand AddAttachment(string tag)
		{
			attachments.Add(tag);
			return this;
		}

		/// <summary>
		/// The Bridge will use this method to request attachment blocks to be sent
		/// 
		/// Implementer can record whether this call is the last block by setting a class variable going with
		/// either the tag name or the command itself </summary>
		/// <param name="tag"> The attachment tag </param>
		/// <param name="blockSize"> The requested block size.  </param>
		/// <returns> The attachment block starting at the current position through the current position + blockSize. </returns>
		public virtual byte[] GetAttachmentBlock(string tag, int blockSize)
		{
			throw new NotImplementedException("Commands having attachments must override this method.");
		}

		/// <summary>
		/// Generates the string representation of the commandName, called by the Bridge </summary>
		/// <returns> The command as a string </returns>
		public string ToCommandString()
		{
			XElement message = new XElement(
				"RENNETOR",
				new XAttribute("type", CommandName),
				new XAttribute("commandID", CommandID),
				new XAttribute("blocking", IsBlocking()),
				new XAttribute("attachments", attachments.Count),
				from c in parameters
				select new XElement(
					c.Key,
					from v in c.Value
					select new XElement(
						"string",
						v
					)
				)
			);
			return message.ToString();
		}

		/// <summary>
		/// Allows implementer to declare that this command is not sendable at the current time
		/// </summary>
		/// <param name="disposeCommandSent"> Whether the dispose command has already been sent.  </param>
		/// <returns> True if the command is sendable, false otherwise. </returns>
		public virtual bool CommandIsSendable(bool disposeCommandSent)
		{
			if (disposeCommandSent && IgnoreAfterDispose())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Allows implementer to declare that a command will block.  FileTransfer does not require response.
		/// </summary>
		/// <returns> Whether this command must block </returns>
		public virtual bool IsBlocking()
		{
			return true;
		}

		/// <summary>
		/// Allows implementer to declare that this command has no UI information, and should not ask
		/// for a desktop to be opened as a result of its delivery
		/// </summary>
		/// <returns> True if a command is an API command, false otherwise </returns>
		public virtual bool IsAPICommand()
		{
			return false;
		}

		/// <summary>
		/// Allows implementer to declare whether a command should be sent after a dispose command is sent.
		/// </summary>
		/// <returns> True if the command should ignored after disconnect, false otherwise </returns>
		public virtual bool IgnoreAfterDispose()
		{
			return false;
		}

		/// <summary>
		/// Allows the implementer to run code if server busy message received
		/// </summary>
		public virtual void AfterServerBusyHook()
		{
		}

	}

}
