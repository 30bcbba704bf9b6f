/*
 * Carries one server reply as a mostly string-typed property bag: answer codes, command type,
 * desktop and window data, renderer events, conflicts, file transfers and many optional payload
 * objects. Flags and enum-valued fields are kept as strings, and ServerAnswer,
 * ServiceAnswerEnumValue and ServerCommand parse them back into enums, ignoring case. Binary
 * payloads arrive separately under numeric IDs, and StoreBinaryData offers each one to the
 * renderer event, file transfer, API return value and status bars that may claim it. GetCopy makes
 * a shallow clone but replaces the renderer events, file transfer and API return value with their
 * own GetCopy results, so binary data can be stored into the copy separately.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData
{
    /// <summary>
	/// Contains all the information that the server should answer when an action
	/// has taken place.
	/// </summary>
	public class CommandAnswer {
		// Constructor.
		public CommandAnswer() {
			// Defaults describe a successful reply; flags hold the text bool.ToString produces,
			// "True" or "False", to match the string-typed properties below.
			Answer = ServerAnswerType.SUCCESS.ToString();
            ServiceAnswer = ServiceAnswerType.SUCCESS.ToString();
			// These lists start empty rather than null, so GetMainWindow, StoreBinaryData and
			// GetCopy can iterate MainWindows and RendererEvents right after construction.
			MainWindows = new List<NMainWindow>();
			RendererEvents = new List<NRendererEvent>();
			Conflicts = new List<NConflict>();
            HasGUIData = true.ToString();
            NewModelInDesktopAfterGraphicsInit = false.ToString();

            CompilationProblems = new List<string[]>();
            HasCodeFoldingRanges = false.ToString();
            CodeFoldingRanges = new List<NCodeFoldingRange>();
		}


		// Accessors.
		public string Answer {
			get;
			set;
		}
        public string ServiceAnswer {
            get;
            set;
        }
		public string CommandType {
			get;
			set;
		}
		public string SessionToken {
			get;
            set;
		}
		public string InitialDesktopTag {
            get;
            set;
		}
        public string InitialClientDesktopTag {
            get;
            set;
        }
		public string SingleDesktop {
			get;
			set;
		}
		// Main Window.
		public List<NMainWindow> MainWindows {
			get;
			set;
		}
		/// <summary>
		/// Linear scan that returns the first window whose Tag equals windowTag by ordinal
		/// comparison, or null when none matches or the list is empty.
		/// </summary>
		public NMainWindow GetMainWindow(string windowTag) {
			foreach (NMainWindow window in MainWindows) {
                if (windowTag == window.Tag) {
					return window;
				}
			}
			return null;
		}
		public NNewWindow NewWindow {
			get;
			set;
		}
		public string XTag {
			get;
			set;
		}
		// Server locking info.
		public NServerLockedInfo ServerLockedInfo {
			get;
			set;
		}
		public string LicenseExpired {
			get;
			set;
		}
		// Commands.
		public string IsGraphicsServer {
			get;
			set;
		}
        public string ObjectToSelectAfterGraphicsInit {
			get;
			set;
		}
		// Flag to force refresh of all desktops that might be affected
		// by any registered conflicts.
		public string[] RefreshDueToConflicts {
			get;
			set;
		}
        public string SendResponse {
			get;
			set;
		}
		public string GraphicsInitFinished {
			get;
			set;
		}
		public string GraphicsDisconnectFinished {
			get;
			set;
		}
        public string StartDocumentationServer {
            get;
            set;
        }
        public string StopDocumentationServer {
            get;
            set;
        }
		// Menu.
		public NMenu Menu {
			get;
			set;
		}
        // Parsed data
		public NParseData ParseData {
			get;
			set;
		}
        
        // Widget Text
        public NWidgetText WidgetText {
            get; 
            set;
        }
        
        public NWidgetDataRequest WidgetDataRequest {
			get;
			set;
		}
        
        public NSystemProperties SystemProperties {
            get;
            set;
        }
        
        public NWebInfo WebInfo {
            get;
            set;
        }
		// Renderer Events.
		public List<NRendererEvent> RendererEvents {
			get;
			set;
		}
        /// <summary>
        /// Public field, filled lazily by StoreBinaryData from RendererEvents and keyed by
        /// BinaryID; GetCopy clears it on the copy so the copy indexes its own events.
        /// </summary>
        public Dictionary<int, NRendererEvent> MappedRendererEvents;
		// Exception.
		public NException Exception {
			get;
			set;
		}
        
        // Test Data.            
        public NTestData TestData {
            get;
            set;
        }

        // Test Web Information
        public NTestWebApplication TestWebApplication {
            get;
            set;
        }

		// DragDropData
		public NDragDropData DragDropData {
			get;
			set;
		}
		public string HasGUIData {
			get;
			set;
		}
        public string NewModelInDesktopAfterGraphicsInit {
            get;
            set;
        }
		// File Transfer.
		public NFileTransfer FileTransfer {
			get;
			set;
		}
		// Preferences.
		public NPreferenceChange PreferenceChange {
			get;
			set;
		}
		public NPreferenceValue PreferenceValue {
			get;
			set;
		}
        public NSavePreferences Preferences {
            get;
            set;
        }
		// Actions.
		public NAction Action {
			get;
			set;
		}
        public NCadOperation CadOperation
        {
            get;
            set;
        }

        // Clipboard content.
        public NClipBoardContent ClipBoardContent {
            get; 
            set;
        }
        
        // API return value.
        public NAPIReturnValue APIReturnValue {
			get;
			set;
		}
		// Conflicts.
		public List<NConflict> Conflicts {
			get;
			set;
		}
		// Print.
		public NPrint Print {
			get;
			set;
		}
        // Clipboard image
        public NClipboardImage ClipboardImage {
            get;
            set;
        }
		// Time Info.
		public NTimeInfo TimeInfo {
			get;
			set;
		}

        // Code completions.
        public NCompletionSuggestions Completions {
            get;
            set;
        }

        // Code tooltip.
        public NCodeTooltip CodeTooltip {
            get;
            set;
        }
        
        // Compilation problems.
        public List<string[]> CompilationProblems {
            get;
            set;
        }
        
        public string HasCodeFoldingRanges {
            get;
            set;
        }
        public List<NCodeFoldingRange> CodeFoldingRanges {
            get;
            set;
        }

        public NOverrideKeyboardAccelerators OverrideKeyboardAccelerators {
            get;
            set;
        }

        public string Jsonmap {
            get;
            set;
        }

        // Get the answer type.
        public ServerAnswerType ServerAnswer() {
            // The parse ignores case, so "success" yields ServerAnswerType.SUCCESS; a null Answer
            // throws ArgumentNullException and an unknown name throws ArgumentException.
            return (ServerAnswerType)Enum.Parse(typeof(ServerAnswerType), Answer, true);
        }

        public ServiceAnswerType ServiceAnswerEnumValue()
        {
            // Same case-insensitive parse as ServerAnswer, applied to ServiceAnswer.
            return (ServiceAnswerType)Enum.Parse(typeof(ServiceAnswerType), ServiceAnswer, true);
        }

        // Get the command type.
		public ServerCommandType ServerCommand() {
            // The constructor never sets CommandType, so it must be assigned before this call,
            // because Enum.Parse throws on null.
            return (ServerCommandType)Enum.Parse(typeof(ServerCommandType), CommandType, true);
		}

        /// <summary>
        /// Offers one binary chunk to every holder that might own it; receivers such as
        /// NRendererEvent, NAPIReturnValue and NStatusBar compare the ID with their own and ignore
        /// other IDs.
        /// </summary>
        public void StoreBinaryData(int ID, byte[] binaryData) {
            // The ID index is built only on the first call, so events added to RendererEvents
            // afterwards are not in it and RendererEvents must be complete before binary data
            // arrives. Two events sharing a BinaryID stop the build with an exception.
            if (MappedRendererEvents == null) {
                MappedRendererEvents = new Dictionary<int, NRendererEvent>();
                foreach (NRendererEvent ev in RendererEvents) {
                    if (!MappedRendererEvents.ContainsKey(ev.BinaryID)) {
                        MappedRendererEvents.Add(ev.BinaryID, ev);
                    } else {
                        throw new Exception("Never allow render events with the same binary id.");
                    }
                }
            }

            NRendererEvent rendererEvent = null;
            // TryGetValue leaves rendererEvent null for an unknown ID, which skips only the
            // renderer step.
            MappedRendererEvents.TryGetValue(ID, out rendererEvent);
            if (rendererEvent != null) {
                rendererEvent.StoreBinaryData(ID, binaryData);
            }

            // A match above does not end the method: the file transfer, API return value and every
            // status bar still get the chunk.
            if (FileTransfer != null) {
                FileTransfer.StoreBinaryData(ID, binaryData);
            }
            if (APIReturnValue != null) {
                APIReturnValue.StoreBinaryData(ID, binaryData);
            }
            // MainWindows must not be null at this point; windows without a status bar are
            // skipped.
            foreach (NMainWindow window in MainWindows) {
                if (window.StatusBar != null) {
                    window.StatusBar.StoreBinaryData(ID, binaryData);
                }
            }
        }

        public CommandAnswer GetCopy() {
            // MemberwiseClone is shallow, so lists such as MainWindows and Conflicts and the other
            // payload objects stay shared with the original.
            CommandAnswer copy = (CommandAnswer)MemberwiseClone();

            // Renderer events are rebuilt through NRendererEvent.GetCopy, which drops the
            // deserialized Event, and the cleared index makes the copy's StoreBinaryData rebuild
            // it over these new objects.
            copy.RendererEvents = new List<NRendererEvent>();
            copy.MappedRendererEvents = null;
            foreach (NRendererEvent ev in RendererEvents) {
                copy.RendererEvents.Add(ev.GetCopy());
            }
            if (FileTransfer != null) {
                copy.FileTransfer = FileTransfer.GetCopy();
            }
            // NAPIReturnValue.GetCopy clears Value, so the copy collects its binary result again
            // from nothing.
            if (APIReturnValue != null) {
                copy.APIReturnValue = APIReturnValue.GetCopy();
            }
            return copy;
        }
    }
}
