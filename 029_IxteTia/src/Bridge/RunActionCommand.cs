
/*
 * Runs the action named by a tag in the main window. It adds the view tag, context, widget tag,
 * menu context and arguments only when they are non-null, and IsX only when it is true. The
 * blocking behaviour is set by the caller and reported through IsBlocking.
 */
namespace IxteTia.Bridge {
    public class RunActionCommand : MainWindowCommand {
        public bool isBlocking;

        public RunActionCommand(MainWindow mainWindow, string actionTag, string viewTag, string context,
                                string widgetTag, string menuContext, bool isBlocking, string[] arguments,
                                bool isX)
            : base(mainWindow, CommandType.RUNACTION) {
            this.isBlocking = isBlocking;
            AddParameter("Tag", actionTag);
            if (viewTag != null)
                AddParameter("ViewTag", viewTag);
            if (context != null)
                AddParameter("Context", context);
            if (widgetTag != null)
                AddParameter("WidgetTag", widgetTag);
            if (menuContext != null)
                AddParameter("MenuContext", menuContext);
            if (isX)
                AddParameter("IsX", true);
            if (arguments != null)
                AddParameter("Arguments", arguments);
        }

        public override bool IsBlocking() {
            return isBlocking;
        }
    }
}
