/*
 * Builds a GETCONTEXTMENU request for the main window in one of three forms: a plain request
 * flagged with UseContext, a model builder selection sent as ModelEntityTags, or a tagged item
 * with optional view, container, context, manager and full-name details. Every form first attaches
 * the clipboard text. The shorter tag constructors chain into the nine-argument one, and
 * IsBlocking reports the stored flag.
 */
using Rennetor.NData;

namespace IxteTia.Bridge {
    public class GetContextMenuCommand : MainWindowCommand {
        public bool isBlocking;

        public GetContextMenuCommand(MainWindow mainWindow)
            : base(mainWindow, CommandType.GETCONTEXTMENU) {
            this.isBlocking = true;
            AddClipBoardText();
            AddParameter("UseContext", true);
        }
        
        public GetContextMenuCommand(MainWindow mainWindow, string[] modelBuilderSelection)
            : base(mainWindow, CommandType.GETCONTEXTMENU) {
            this.isBlocking = true;
            AddClipBoardText();
            AddParameter("ModelEntityTags", modelBuilderSelection);
        }

        /// <summary>
        /// Defaults to blocking by passing true to the five-argument constructor.
        /// </summary>
        public GetContextMenuCommand(MainWindow mainWindow, string tag, string fullName, string viewTag)
            : this(mainWindow, tag, fullName, viewTag, true) {
        }

        /// <summary>
        /// Only the tag, view tag and full name are filled; the container, context tag, action
        /// context and manager slots get null, so the full constructor leaves those parameters out.
        /// </summary>
        public GetContextMenuCommand(MainWindow mainWindow, string tag, string fullName, string viewTag, bool isBlocking)
            : this(mainWindow, tag, null, viewTag, null, null, null, fullName, isBlocking) {
        }

        public GetContextMenuCommand(MainWindow mainWindow, string tag, string viewContainer, string viewTag,
            string contextTag, string actionContext, string manager, string fullName, bool isBlocking)
            : base(mainWindow, CommandType.GETCONTEXTMENU) {
            this.isBlocking = isBlocking;
            AddClipBoardText();
            // Tag is always added, even when null; each of the following parameters is added only
            // when non-null.
            AddParameter("Tag", tag);
            if (viewTag != null)
                AddParameter("ViewTag", viewTag);
            if (viewContainer != null)
                AddParameter("ViewContainer", viewContainer);
            if (contextTag != null)
                AddParameter("ContextTag", contextTag);
            if (actionContext != null)
                AddParameter("Context", actionContext);
            if (manager != null)
                AddParameter("Manager", manager);
            if (fullName != null)
                AddParameter("FullName", fullName);
        }

        public override bool IsBlocking() {
            return isBlocking;
        }
    }
}
