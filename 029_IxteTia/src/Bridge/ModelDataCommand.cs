namespace IxteTia.Bridge {
    /// <summary>
    /// Command for sending model data related information
    /// </summary>
    public class ModelDataCommand : MainWindowCommand {
        /// <param name="mainWindow">The current main window</param>
        public ModelDataCommand(MainWindow mainWindow)
            : base(mainWindow, CommandType.MODELDATA) {
        }

        /// <param name="mainWindow">The current main window</param>
        /// <param name="method">The mode data command to use</param>
        public ModelDataCommand(MainWindow mainWindow, string method)
            : base(mainWindow, CommandType.MODELDATA) {
            AddParameter("Method", method);
        }

        /// <param name="mainWindow">The current main window</param>
        /// <param name="method">The mode data command to use</param>
        /// <param name="modelPath">The current model path</param>
        public ModelDataCommand(MainWindow mainWindow, string method, string modelPath)
            : base(mainWindow, CommandType.MODELDATA) {
            AddParameter("Method", method);
            AddParameter("ModelPath", modelPath);
        }

        /// <param name="mainWindow">The current main window</param>
        /// <param name="method">The mode data command to use</param>
        /// <param name="modelPath">The current model path</param>
        /// <param name="property">The property</param>
        public ModelDataCommand(MainWindow mainWindow, string method, string modelPath, string property)
            : base(mainWindow, CommandType.MODELDATA) {
            AddParameter("Method", method);
            AddParameter("ModelPath", modelPath);
            AddParameter("Property", property);
        }

        /// <param name="mainWindow">The current main window</param>
        /// <param name="method">The mode data command to use</param>
        /// <param name="modelPath">The current model path</param>
        /// <param name="property">The property</param>
        public ModelDataCommand(MainWindow mainWindow, string method, string modelPath, string property, string value)
            : base(mainWindow, CommandType.MODELDATA) {
            AddParameter("Method", method);
            AddParameter("ModelPath", modelPath);
            AddParameter("Property", property);
            AddParameter("Value", value);
        }
    }
}
