/*
 * Static gateway between client-side entity proxies and a remote server over a WebSocket bridge.
 * Connect checks the host process, builds the command manager from two answer handlers and wires
 * the file and CAD helpers to it; DisConnect closes it and deletes temporary files. RunMethod,
 * RunUtil and RunListIterator send a command, block for its answer, resend on conflicts, and turn
 * the returned value into a primitive or a proxy built by reflection. Busy and model-changed
 * handlers sit in static fields, so they outlive a disconnect and are pushed into each new answer
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using VelteLix.Util;
using Rennetor.Communication;
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Util;
using Rennetor.CommunicationUtil;

namespace VelteLix.Engine {

	public sealed class APIEngine {

		static private FileManager fileManager;

		static private APICommandAnswerHandler commandAnswerHandler;

		static private ServerBusyHandler serverBusyHandler;
		static private ModelChangedHandler modelChangedHandler;

		/// <summary>
		/// True only when the current manager is a connected WebSocket bridge reporting itself as a
		/// graphics server; any other manager type gives false.
		/// </summary>
		public static bool IsGraphicsServer() {
			WebSocketBridgeCommandManager cm = CommandManager as WebSocketBridgeCommandManager;
			if (cm != null && cm.IsConnected) {
				if (cm.IsGraphicsServer) {
					return true;
				}
			}
			return false;
		}

		static public ClientType ClientType {
			get;
			set;
		}

		static public ServerBusyHandler ServerBusyHandler {
			get {
				return serverBusyHandler;
			}
			// Forwarding to an existing answer handler lets the handler change while connected;
			// Connect copies the field again for each new connection.
			set {
				serverBusyHandler = value;
				if ( commandAnswerHandler != null ) {
					commandAnswerHandler.BusyHandler = serverBusyHandler;
				}
			}
		}

		static public ModelChangedHandler ModelChangedHandler {
			get {
				return modelChangedHandler;
			}
			// When a manager exists the server is also told whether conflict notifications are
			// wanted, true for a non-null handler and false when cleared; before connecting, no
			// command is sent.
			set {
				modelChangedHandler = value;
				if ( commandAnswerHandler != null ) {
					commandAnswerHandler.ChangedHandler = modelChangedHandler;
				}
				if ( CommandManager != null ) {
					ConflictNotificationCommand cnc = new ConflictNotificationCommand( modelChangedHandler == null ? false : true );
					CommandManager.RunAndWait( cnc );
				}
			}
		}

		static public Rennetor.Communication.IBridgeCommandManager
			CommandManager {
			get;
			set;
		}

		/// <summary>
		/// Throws if a manager exists, unless it is a WebSocket bridge that is no longer connected,
		/// which is then replaced. Returns whether a model-changed handler was set at connect time.
		/// </summary>
		internal static bool Connect( string host, string port, bool encryption ) {
			CheckExcel();
			if ( CommandManager != null ) {
				if ( !(CommandManager is WebSocketBridgeCommandManager) || ( (WebSocketBridgeCommandManager)CommandManager ).IsConnected ) {
					throw new CsException( "Already_connected_to_a_server" );
				}
			}
			fileManager = new FileManager();
			CadOperation cadOperation = new CadOperation( null );
			commandAnswerHandler = new APICommandAnswerHandler();
			commandAnswerHandler.BusyHandler = serverBusyHandler;
			commandAnswerHandler.ChangedHandler = modelChangedHandler;
			// Answers go to the API handler and to the common handler built on the file manager
			// and CAD operation.
			CommandManager = new WebSocketBridgeCommandManager( new ICommandAnswerHandler[] {
				commandAnswerHandler, new CommonCommandAnswerHandler( fileManager, cadOperation ) }, new APIClientBlocker(), new APICommunicationErrorHandler() );
			// The helpers get the manager only after it is built, because the manager is
			// constructed from them.
			commandAnswerHandler.CommandManager = CommandManager;
			fileManager.CommandManager = CommandManager;
			cadOperation.CommandManager = CommandManager;
			( (WebSocketBridgeCommandManager)CommandManager ).NewClient( host, port, encryption, ClientType, null );
			if ( modelChangedHandler != null ) {
				return true;
			}
			else {
				return false;
			}
		}

		/// <summary>
		/// Each part is null-checked, so a repeated call only skips; the busy and changed handler
		/// fields are kept for the next Connect.
		/// </summary>
		internal static void DisConnect() {
			if ( CommandManager != null ) {
				CommandManager.CloseConnection();
				CommandManager = null;
				commandAnswerHandler = null;
			}
			if ( fileManager != null ) {
				fileManager.RemoveTemporaryFiles();
				fileManager = null;
			}
		}

		internal static Object RunUtil( string method, params Object[] args ) {
			if ( CommandManager == null ) {
				throw new CsException( "Not_connected_to_a_server" );
			}
			// A null return value with CONFLICT resends the same call; with LOCKED it first waits
			// on the answer handler using the lock info, then resends.
			CommandAnswer ca = CommandManager.RunAndWait( new ApiUtilCommand( method, args ) );
			if ( ca.APIReturnValue == null ) {
				switch ( ca.ServerAnswer() ) {
					case ServerAnswerType.CONFLICT:
						return RunUtil( method, args );
					case ServerAnswerType.LOCKED:
						commandAnswerHandler.WaitForServer( ca.ServerLockedInfo );
						return RunUtil( method, args );
				}
			}
			return getReturnValue( ca.APIReturnValue );
		}

		public static Object RunMethod( Object o, String method, params Object[] args ) {
			if ( CommandManager == null ) {
				throw new CsException( "Not_connected_to_a_server" );
			}
			// Only PrimitiveModelEntityImpl instances can be sent; any other object raises
			// ArgumentException before anything reaches the server.
			PrimitiveModelEntityImpl o_pMEI =
				o as PrimitiveModelEntityImpl;
			if ( o_pMEI == null ) {
				throw new ArgumentException( "Can only run methods on PrimitiveModelEntity." );
			}
			CommandAnswer ca = CommandManager.RunAndWait( new ApiMethodCommand( o_pMEI, method, args ) );
			if ( ca.APIReturnValue == null ) {
				switch ( ca.ServerAnswer() ) {
					case ServerAnswerType.CONFLICT:
						return RunMethod( o, method, args );
					case ServerAnswerType.LOCKED:
						commandAnswerHandler.WaitForServer( ca.ServerLockedInfo );
						return RunMethod( o, method, args );
				}
			}
			return getReturnValue( ca.APIReturnValue );
		}

		internal static Object RunListIterator<T>( ModelEntityListImpl<T>.ModelEntityListEnumerator enumerator, int item ) {
			if ( CommandManager == null ) {
				throw new CsException( "Not_connected_to_a_server" );
			}
			CommandAnswer ca = CommandManager.RunAndWait(
				new ListIteratorCommand<T>( enumerator.List, enumerator.OrigSize, item ) );
			// Unlike the other run methods only CONFLICT is resent here; each request carries the
			// enumerator's list, its original size and the item index.
			if ( ( ca.APIReturnValue == null ) &&
				( ca.ServerAnswer() == ServerAnswerType.CONFLICT ) ) {
				return RunListIterator<T>( enumerator, item );
			}
			return getReturnValue( ca.APIReturnValue );
		}

		/// <summary>
		/// Example: ClassName "x.physics.Foo" gives name "Foo" and pkg "x.physics.", which contains
		/// ".physics.", so the type looked up is VelteLix.PhysicsPkg.Foo; with no dot, i is -1, pkg
		/// is empty and the type is VelteLix.Foo.
		/// </summary>
		private static Object getReturnValue( NAPIReturnValue value ) {
			if ( value.ClassName != null ) {
				int i = value.ClassName.LastIndexOf( '.' );
				String name = value.ClassName.Substring( i+1);
				String pkg = value.ClassName.Substring(0, i + 1);

				String platform = ".";
				if(pkg.Contains(".physics.")) {
					platform = ".PhysicsPkg.";
				}else if (pkg.Contains(".application.")) {
					platform = ".ApplicationPkg.";
				} else if (pkg.Contains(".shapefunctions.")) {
					platform = ".ShapefunctionsPkg.";
				} 

				// The resolved type must have a non-public (int, int) instance constructor, as the
				// Sh*Impl classes declare; it receives the model and object IDs.
				Type type = Type.GetType("VelteLix" + platform + name);
				ConstructorInfo constructor = type.GetConstructor( BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof( int ), typeof( int ) }, null );
				return constructor.Invoke( new object[] { value.ModelID, value.ObjectID } );
			}
			else {
				return PrimitiveDataTypeSerializer.Deserialize( value.Value );
			}
		}

		internal static void SavePreferences() {
			if ( CommandManager == null ) {
				throw new CsException( "Not_connected_to_a_server" );
			}
			CommandManager.RunAndWait( new SavePreferencesCommand() );
		}

		/// <summary>
		/// An empty list sends nothing; otherwise one clear command is sent for the model of the
		/// first conflict only.
		/// </summary>
		internal static void ClearConflicts( List<NConflict> conflicts ) {
			if ( conflicts.Count > 0 ) {
				CommandManager.RunAndWait( new ClearConflictsCommand( conflicts[0].ModelID ) );
			}
		}

		/// <summary>
		/// Allows connecting from a process named ThinClient.vshost when a ThinClient assembly is
		/// loaded, or when a TestCore assembly is loaded and the lowercased process name contains
		/// the checked string; otherwise requires Excel.
		/// </summary>
		static private void CheckExcel() {
			AppDomain currentDomain = AppDomain.CurrentDomain;
			Assembly[] assems = currentDomain.GetAssemblies();
			bool isThinClient = false;
			bool isTest = false;
			// Assemblies whose full name cannot be read are skipped by the empty catch.
			foreach ( Assembly a in assems ) {
				try {
					if ( a.FullName.Contains( "ThinClient" ) ) {
						isThinClient = true;
					}
					if (a.FullName.Contains( "TestCore" ) ) {
						isTest = true;
					}
				}
				catch ( Exception ) { }

			}
			if ( isThinClient && Process.GetCurrentProcess().ProcessName == "ThinClient.vshost" ) {
				return;
			}
			if ( isTest && Process.GetCurrentProcess().ProcessName.ToLower().Contains( "rennetor" ) ) {
				return;
			}
			
			// The process name must equal excel in any letter case, or connecting throws.
			if ( Process.GetCurrentProcess().ProcessName.ToLowerInvariant() != "excel" ) {
				throw new CsException( "The_VELTELIX_can_only_run_in_an_Excel_add-in" );
			}
		}
	}
}
