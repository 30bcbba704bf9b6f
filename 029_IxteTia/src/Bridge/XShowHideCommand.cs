namespace IxteTia.Bridge {
    public class XShowHideCommand : MainWindowCommand {
        public XShowHideCommand(MainWindow mainWindow, int edim, int[] entities, bool show)
            : base(mainWindow, CommandType.XSHOWHIDE) {
            AddParameter("Selection", entities);
            AddParameter("SelectionType",  XSelectCommand.SelectionType.GEOMENTITY.ToString());
            AddParameter("Dimension", edim);
            AddParameter("Show", show);
        }

        /// <summary>
        /// Shows or hides the specified objects.
        /// </summary>
        /// <param name="mainWindow">Main window referance.</param>
        /// <param name="objects">The objects to show or hide.</param>
        public XShowHideCommand(MainWindow mainWindow, string[] objects, bool show)
            : base(mainWindow, CommandType.XSHOWHIDE) {
            AddParameter("SelectionType", XSelectCommand.SelectionType.OBJECT.ToString());
            AddParameter("Selection", objects);
            AddParameter("Show", show);
        }

        /// <summary>
        /// Shows or hides the specified objects
        /// </summary>
        /// <param name="mainWindow">Main window reference</param>
        /// <param name="objects">For each entity selected, first specify the name of the object</param>
        public XShowHideCommand(MainWindow mainWindow, int edim, string[][] objects, bool show)
            : base(mainWindow, CommandType.XSHOWHIDE) {
            AddParameter("SelectionType", XSelectCommand.SelectionType.OBJECTENTITY.ToString());
            AddParameter("Selection", objects);
            AddParameter("Dimension", edim);
            AddParameter("Show", show);
        }
    }
}
