using Rennetor.Command;
using Rennetor.NData;
using MineLia;
using static MineLia.Controls.PerspectiveUtil;
using IxteTia.Bridge;
using IxteTia.Controls;
using static IxteTia.Controls.KeyStrokeEventHandler;
using IxteTia.ControlsImpl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Rennetor.Util;
namespace IxteTia.XFiles {
    /// <summary>
    /// This class contains all methods that can be directly called in a standalone test
    /// and do not need a model as a parameter.
    /// </summary>
    public abstract class X {
        private static string defaultBrowserStartLocation;
        private static LinkedList<string> autoAnswers = new LinkedList<string>();
        private static LinkedList<string> autoRequestAnswers = new LinkedList<string>();
        private static LinkedList<string> fileChooserResponses = new LinkedList<string>();
        public abstract XDesktop getDesktop();
        public MainWindow MainWindow { get; protected set; }
        public XPlayer Player { get; set; }
        public XInfo XInfo { get; set; }

        /// <summary>
        /// This field keeps track of whether or not this X object was created with a model.
        /// </summary>
        public bool IsModelCreated { get; set; }

        protected X(MainWindow mainWindow) {
            MainWindow = mainWindow;
        }

        /// <summary>
        /// This method is used by methods in this class to call the xRecorder.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        public void setXData(XDataCommand command) {
            Player.Execute(() => MainWindow.CommandManager.Run(command));
        }

        /// <summary>
        /// This method is used by methods in this class to call the xRecorder.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <returns>The NModelData.</returns>
        protected NModelData getXData(XDataCommand command) {
            CommandAnswer answer = null;
            Player.Execute(() => answer =
                    MainWindow.CommandManager.RunAndWait(command));
            if (answer.TestData == null)
                return null;
            return answer.TestData.ModelData;
        }

        /// <summary>
        /// The factory method that will create an X object of the appropriate type.
        /// </summary>
        /// <param name="xPlayer">The test player.</param>
        /// <param name="xInfo">The test info.</param>
        /// <param name="mainWindow">The MainWindow</param>
        /// <returns>An X object of the appropriate type.</returns>
        public static X getInstance(XPlayer xPlayer, XInfo xInfo, MainWindow mainWindow) {
            if (mainWindow.MainView.GetPerspective() == PerspectiveType.MOBILE) {
                xPlayer.Execute(() => WidgetUtil.RunXAction(
                        mainWindow, "close_application", null));
            }

            // Store away the application library directory
            defaultBrowserStartLocation = xInfo.getApplicationLibraryDirectory();

            xPlayer.Execute(() => mainWindow.CommandManager.Run(
                        new InitXCommand(mainWindow)));

            bool saveOutput = xInfo.SaveOutput && !SystemUtil.GetProperty("cs.tsavedocxml", "true").ToLowerInvariant().Equals("false");

            return saveOutput ? new XDocGen(mainWindow) : (X)new XDesktop(mainWindow);
        }

        public virtual void startX() { }
        public virtual void closeX() { }

        /// <summary>
        /// Sets the X-tag of the active desktop.  The method handles both primary and secondary windows.
        /// </summary>
        /// <param name="tag">The X-tag.</param>
        public virtual void setActiveDesktop(string tag) {
            Player.Execute(() => {
                foreach (MainWindow app in App.DesktopApplication.WindowManager) {
                    if (app.XTag == tag) {
                        bool switchWindow = MainWindow != app;
                        MainWindow = app;
                        if (switchWindow) {
                            if (!MainWindow.MainView.GetVisible()) {
                                throw new Exception("The desktop '" + tag + "' is not visible.");
                            }
                            MainWindow.MainView.Activate();
                        }
                        return;
                    }
                }
                throw new Exception("Found no desktop window with the X-tag '" + tag + "'.");
            });
        }

        /// <summary>
        /// Brings back the MainWindow to the front if it is not visible.
        /// </summary>
        public void ensureMainWindowIsActive() {
            foreach (MainWindow app in App.DesktopApplication.WindowManager) {
                if (app.XTag == "mainwindow") {
                    if (app.MainView.GetVisible() == false) {
                        // Need to change to application editor first because OS window
                        // swithcing overrides anything we can do here
                        if (MainWindow.XTag != "applicationeditor") {
                            setActiveDesktop("applicationeditor");
                        }
                        action("activate_primary_desktop");
                    }
                }
            }
            setActiveDesktop("mainwindow");
        }

        /// <summary>
        /// Returns true if the test contains all subtests.
        /// This flag should not change during the execution of the test.
        /// </summary>
        /// <returns>true iff the test contains all subtests</returns>
        public bool isSingleProcess() {
            return MainWindow.CommandManager.SingleProcess;
        }

        /// <summary>
        /// Get the model data object.
        /// </summary>
        /// <returns>The model data object.</returns>
        public XModelData getModelData() {
            return new XModelData(this);
        }

        /// <summary>
        /// Get the XInfo object.
        /// </summary>
        /// <returns>The XInfo.</returns>
        public XInfo getXInfo() {
            return XInfo;
        }

        /// <summary>
        /// Whether or not to use new SelectionFW listeners or CC listeners.
        /// This method is only implemented in testlib so all tests will return true,
        /// but this may change.
        /// </summary>
        /// <returns>whether or not to use new SelectionFW listeners or CC listeners</returns>
        public bool useNewSelectionFramework() {
            return true;
        }

        /// <summary>
        /// Gets the clipboard text.
        /// </summary>
        /// <returns>The clipboard text..</returns>
        public String getClipBoardText() {
            String text = "";
            Player.Execute(() => text = Clipboard.GetText());
            return text;
        }
        public void setClipBoardImageData(string pathToImg) {
            Player.Execute(() => {
                BitmapImage bitmapImage = new BitmapImage(new Uri(pathToImg, UriKind.Absolute));
                Clipboard.SetImage(bitmapImage);
            });
        }

        /// <summary>
        /// Call the keyboard accelerator handler of the main window window.
        /// </summary>
        /// <param name="keys">accelerator-key</param>
        public void fireKeyboardAccelerator(string keys) {
            Player.Execute(() => {
                KeyStroke keyStroke = new KeyStroke(keys);
                if (MainWindow.MainView is MainWindowView) {
                    var keyboardAcceleratorList = ((MainWindowView)MainWindow.MainView).TryGetKeyboardAccelerators(keyStroke.Key, keyStroke.Modifiers, false);
                    if (keyboardAcceleratorList != null && keyboardAcceleratorList.Count > 0)
                        ((MainWindowView)MainWindow.MainView).HandleFoundAccelerator(keyboardAcceleratorList.ElementAt(0));
                }
            });
        }


        /// <summary>
        /// Get all keyboard accelerators that match the keys parameter a List<string[] >
        /// This is used for testing the KeyMap
        /// </summary>
        /// <param name="keys">accelerator-key</param>
        public List<string[]> getMatchingClientAccelerators(string keys) {
            KeyStroke keyStroke = new KeyStroke(keys);
            List<string[]> res = null;
            Player.Execute(() => {
                if (MainWindow.MainView is MainWindowView) {
                    List<string[]> r = new List<string[]>(); 
                    var keyboardAcceleratorList = ((MainWindowView)MainWindow.MainView).TryGetKeyboardAccelerators(keyStroke.Key, keyStroke.Modifiers, false);
                    foreach (var keyboardAccelerator in keyboardAcceleratorList) {
                        r.Add(new string[] { keyboardAccelerator.platform, keyboardAccelerator.keys, keyboardAccelerator.context });
                    }
                    res = r;
                }
            });
            return res;
        }

        /// <summary>
        /// Clears the clipboard.
        /// </summary>
        public void clearClipboard() {
            Player.Execute(() => Clipboard.Clear());
        }

        /// <summary>
        /// Returns the open editors
        /// </summary>
        /// <returns>Open editors</returns>
        public String[] getOpenEditors() {
            String [] ret = null;
            Player.Execute( () => 
                            ret = ((MainWindowView)MainWindow.MainView).GetOpenEditors().ToArray());
            return ret;
        }

        /// <summary>
        /// Performs an action on the test side and the client side.
        /// </summary>
        /// <param name="actionTag">The action-tag.</param>
        public virtual void action(string actionTag) {
            action(actionTag, null);
        }

        /// <summary>
        /// Performs an action on the test side and the client side.
        /// </summary>
        /// <param name="actionTag">The action-tag.</param>
        /// <param name="context">The feature or property context tag.</param>
        public virtual void action(string actionTag, string context) {

            Player.Execute(() => WidgetUtil.RunXAction(MainWindow, actionTag, context));
            if (logTime(actionTag)) {
                XInfo.AppendSolutionTime("sol" + solutionNumber + "," + TaskTimeManager.getTaskTime("runaction"));
                solutionNumber++;
            }

        }

        protected void holdXRecording() {
            setXData(new XDataCommand(MainWindow, "holdXRecording"));
        }

        private int solutionNumber = 1;
        private bool logTime(string actionName) {
            return actionName.Equals("study_compute") || actionName.Equals("solver_execute") || actionName.Equals("all_feature_execute");
        }

        /// <summary>
        /// Returns whether an action is enabled or not.
        /// </summary>
        /// <param name="actionName">The action tag.</param>
        /// <returns>True if the action is on and false if the action is off.</returns>
        public bool isActionEnabled(string actionName) {
            bool isEnabled = false;
            Player.Execute(() => {
                CommandAnswer answer = MainWindow.CommandManager.RunAndWait(new GetActionStateCommand(
                                MainWindow, actionName));
                isEnabled = answer.Action != null && answer.Action.IsEnabled;
            });
            return isEnabled;
        }

        public bool isActionSelected(string actionName) {
            bool isSelected = false;
            Player.Execute(() => {
                CommandAnswer answer = MainWindow.CommandManager.RunAndWait(new GetActionStateCommand(
                                MainWindow, actionName));
                isSelected = answer.Action != null && answer.Action.IsSelected;
            });
            return isSelected;
        }

        public bool isActionVisible(string actionName) {
            bool isVisible = false;
            Player.Execute(() => {
                CommandAnswer answer = MainWindow.CommandManager.RunAndWait(new GetActionStateCommand(
                                MainWindow, actionName));
                isVisible = answer.Action != null && answer.Action.IsVisible;
            });
            return isVisible;
        }

        /// <summary>
        /// Gets the tags of suppressed geometry nodes of a
        /// specified domain type.
        /// </summary>
        /// <param name="domainType">the type of domain</param>
        /// <returns>The suppressed geometry nodes.</returns>
        public int[] getSuppressedGeomSelectionModel(int domainType) {
            XDataCommand command = new XDataCommand(MainWindow, "getSuppressedGeomSelectionModel");
            command.AddParameter("DomainType", domainType);
            return getXData(command).IntegerArray;
        }

        /// <summary>
        /// Gets the tags of suppressed nodes of a model.
        /// </summary>
        /// <returns>the tags of suppressed nodes of a model</returns>
        public int[] getSuppressedModel() {
            XDataCommand command = new XDataCommand(MainWindow, "getSuppressedModel");
            return getXData(command).IntegerArray;
        }

        public void resetParametersEvalExpression(string[] valuePairs) {
            XDataCommand command = new XDataCommand(MainWindow, "resetParametersEvalExpression");
            command.AddParameter("Parameters", valuePairs);
            setXData(command);
        }

        public string evaluateEvalExpression(string expression) {
            XDataCommand command = new XDataCommand(MainWindow, "evaluateEvalExpression");
            command.AddParameter("Expression", expression);
            return getXData(command).StringValue;
        }

        public string getGeomObjectFromDrawNames(int drawID) {
            XDataCommand command = new XDataCommand(MainWindow, "getGeomObjectFromDrawNames");
            command.AddParameter("DrawID", drawID);
            return getXData(command).StringValue;
        }

        public bool canUndoCommandStack() {
            return isActionEnabled("undo");
        }

        /// <summary>
        /// Gets the context menu items.
        /// </summary>
        /// <returns>The context menu items.</returns>
        public string[] getCurrentContextMenuItems() {
            XDataCommand command = new XDataCommand(MainWindow, "getCurrentContextMenuItems");
            return getXData(command).StringArray;
        }

        /// <summary>
        /// Adds a comment to the captured solution.
        /// </summary>
        /// <param name="text">The comment text.</param>
        public virtual void comment(string text) {
            XDataCommand command = new XDataCommand(MainWindow, "comment");
            command.AddParameter("Text", text);
            setXData(command);
        }

        /// <summary>
        /// Logs a debug information message to the server.
        /// </summary>
        /// <param name="message">the message to log</param>
        public void logToConsole(string message) {
            XDataCommand command = new XDataCommand(MainWindow, "logToConsole");
            command.AddParameter("Message", message);
            setXData(command);
        }

        /// <summary>
        /// Gets an X dialog object.
        /// </summary>
        /// <param name="tag">The dialog tag.</param>
        /// <returns>An X dialog object.</returns>
        public virtual XDialog dialog(string tag) {

            XDialog dialog = null;
            Player.Execute(() => dialog = new XDialog(tag, this));
            return dialog;
        }

        /// <summary>
        /// Opens a model.
        /// </summary>
        /// <param name="filePath">The model file path.</param>
        public virtual void openModel(String filePath, bool isUserAction, bool inModelLibrary) {
            if (!File.Exists(filePath)) {
                throw new Exception(filePath + " does not exist");
            }
            Player.Execute(() => MainWindow.CommandManager.Run(new OpenModelCommand(
                                MainWindow, filePath, false)));
        }

        /// <summary>
        /// Opens a model.
        /// </summary>
        /// <param name="filePath">The model file path.</param>
        /// <param name="isUserAction">is this a user action?</param>
        public virtual void openModel(String filePath, bool isUserAction) {
            openModel(filePath, isUserAction, filePath.Contains(SystemUtil.GetTApplicationsRoot()));
        }

        /// <summary>
        /// Opens a model with specified timeout.
        /// </summary>
        /// <param name="filePath">The model file path.</param>
        public virtual void openModel(String filePath) {
            openModel(filePath, true);
        }

        /// <summary>
        /// Selects model tree nodes.
        /// </summary>
        /// <param name="tags">The tags.</param>
        public virtual void modelTree(params string[] tags) {
            Player.Execute(() => {
                // We need to activate the window or IE10 will not fire the events wanted
                DesktopView modelTree
                    = MainWindow.MainView.GetView("application_builder_model_tree") as DesktopView;
                if (modelTree != null)
                    modelTree.Activate(null);

                MainWindow.ModelBuilder.SetSelection(new List<string>(tags), false);
            });

        }

        /// <summary>
        /// Gets the selections in the model tree
        /// </summary>
        /// <returns> the selected xpaths in the model tree </returns>
        public List<string> getModelTreeSelection() {
            List<string> selection = new List<string>();
            Player.Execute(() => {
                SortedSet<TreeViewItemModel> selectedItems = MainWindow.ModelBuilder.SelectedItems;
                if (selectedItems != null) {
                    foreach (TreeViewItemModel item in selectedItems) {
                        selection.Add(item.Tag);
                    }
                }
            });
            return selection;
        }

        /// <summary>
        /// Similar to the above method, but returns the label strings intended for visual
        /// verification, i.e. to be documented.
        /// </summary>
        /// <returns> the node name as it is displayed </returns>
        public List<string> getModelTreeSelectionLabels() {
            List<string> selection = new List<string>();
            Player.Execute(() => {
                SortedSet<TreeViewItemModel> selectedItems = MainWindow.ModelBuilder.SelectedItems;
                if (selectedItems != null) {
                    foreach (TreeViewItemModel item in selectedItems) {
                        selection.Add(item.MainLabel + item.IdentifierLabel);
                    }
                }
            });
            return selection;
        }

        /// <summary>
        /// Gets the children of node located at the specified node
        /// </summary>
        /// <param name="treeNode">the location of the node</param>
        /// <returns>the list of children a part of the node located at node</returns>
        public List<String> getModelTreeChildren(String treeNode) {
            List<String> children = new List<String>();
            Player.Execute(() => {
                TreeViewItemModel node = MainWindow.ModelBuilder.GetTreeNode(treeNode);
                foreach (TreeViewItemModel item in node.Children) {
                    children.Add(item.Tag);
                }
            });
            return children;
        }

        /// <summary>
        /// Expands a model tree node.
        /// </summary>
        /// <param name="modelEntityTag">The model entity tag.</param>
        public virtual void expandTree(string modelEntityTag) {
            Player.Execute(() => {
                TreeViewItemModel node = MainWindow.ModelBuilder.GetTreeNode(modelEntityTag);
                node.IsExpanded = true;
            });
        }

        /// <summary>
        /// Collapses a model tree node.
        /// </summary>
        /// <param name="modelEntityTag">The model entity tag.</param>
        public virtual void collapseTree(String modelEntityTag) {
            Player.Execute(() => {
                TreeViewItemModel node = MainWindow.ModelBuilder.GetTreeNode(modelEntityTag);
                node.IsExpanded = false;
            });
        }

        /// <summary>
        /// Refreshes menu buttons in the toolbar. Does nothing.
        /// </summary>
        /// <param name="menuTag">The menu tag.</param>
        public void refreshMenuInToolbar(String menuTag) {
        }

        /// <summary>
        /// Refreshes menu buttons in a local toolbar.
        /// </summary>
        /// <param name="windowTag">The window tag.</param>
        /// <param name="menuTag">The menu tag.</param>
        public virtual void refreshMenuInLocalToolbar(String windowTag, String menuTag) {
            XDataCommand command = new XDataCommand(MainWindow, "refreshMenuInLocalToolbar");
            command.AddParameter("WindowTag", windowTag);
            command.AddParameter("MenuTag", menuTag);
            setXData(command);
        }

        /// <summary>
        /// Selects geometric entities.
        /// </summary>
        /// <param name="objects">An array of objects to select.</param>
        /// <param name="confirm">True if click 'OK', false if not.</param>
        public void select(String[] objects, bool confirm) {
            select(objects, confirm, null);
        }
        /// <summary>
        /// Selects geometric entities.
        /// </summary>
        /// <param name="objects">An array of objects to select.</param>
        /// <param name="confirm">True if click 'OK', false if not.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void select(String[] objects, bool confirm, string targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, objects, confirm, targetAxis)));
        }

        /// <summary>
        /// Selects geometric entities.
        /// </summary>
        /// <param name="objects">An array of objects to select.</param>
        public void select(String[] objects) {
            select(objects, true);
        }

        /// <summary>
        /// Selects and confirms geometric entities.
        /// </summary>
        /// <param name="objects">An array of objects to select and confirm.</param>
        public void confirm(String[] objects) {
            confirm(objects, null);
        }
        /// <summary>
        /// Selects and confirms geometric entities.
        /// </summary>
        /// <param name="objects">An array of objects to select and confirm.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void confirm(String[] objects, string targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, objects, targetAxis)));
        }

        /// <summary>
        /// Selects and confirms geometric entities.
        /// </summary>
        /// <param name="select">An array of objects to select.</param>
        /// <param name="confirm">An array of objects to confirm.</param>
        public void selectAndConfirm(String[] select, String[] confirm) {
            selectAndConfirm(select, confirm, null);
        }
        /// <summary>
        /// Selects and confirms geometric entities.
        /// </summary>
        /// <param name="select">An array of objects to select.</param>
        /// <param name="confirm">An array of objects to confirm.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void selectAndConfirm(String[] select, String[] confirm, String targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, select, confirm, targetAxis)));
        }

        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        /// <param name="confirm">True if objects are confirmed.</param>
        public void select(int edim, String[][] objects, bool confirm) {
            select(edim, objects, confirm, null);
        }
        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        /// <param name="confirm">True if objects are confirmed.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void select(int edim, String[][] objects, bool confirm, String targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, edim, objects, confirm, targetAxis)));
        }

        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        public void select(int edim, String[][] objects) {
            select(edim, objects, true);
        }

        /// <summary>
        /// Selects geometric entities.
        /// </summary>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        public void select(String[][] objects) {
            select(objects, null);
        }
        /// <summary>
        /// Selects geometric entities.
        /// </summary>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void select(String[][] objects, String targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, objects, true, targetAxis)));
        }

        /// <summary>
        /// Selects and confirms geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        public void confirm(int edim, String[][] objects) {
            confirm(edim, objects, null);
        }
        /// <summary>
        /// Selects and confirms geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="objects">An array of arrays to specify the objects to select.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void confirm(int edim, String[][] objects, string targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, edim, objects, targetAxis)));
        }

        /// <summary>
        /// Selects and confirms geometric entities with a dimension.
        /// </summary>
        /// <param name="eDim">The dimension.</param>
        /// <param name="select">An array of arrays specifying objects to select.</param>
        /// <param name="confirm">An array of arrays specifying objects to confirm.</param>
        public void selectAndConfirm(int eDim, String[][] select, String[][] confirm) {
            selectAndConfirm(eDim, select, confirm, null);
        }
        /// <summary>
        /// Selects and confirms geometric entities with a dimension.
        /// </summary>
        /// <param name="eDim">The dimension.</param>
        /// <param name="select">An array of arrays specifying objects to select.</param>
        /// <param name="confirm">An array of arrays specifying objects to confirm.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void selectAndConfirm(int eDim, String[][] select, String[][] confirm, string targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, eDim, select, confirm, targetAxis)));
        }

        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="domains">An array of integers to specify which domains to select.</param>
        /// <param name="confirm">True if 'OK' is clicked.</param>
        public void select(int edim, int[] domains, bool confirm) {
            select(edim, domains, confirm, null);
        }
        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="domains">An array of integers to specify which domains to select.</param>
        /// <param name="confirm">True if 'OK' is clicked.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void select(int edim, int[] domains, bool confirm, String targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, edim, domains, confirm, targetAxis)));
        }

        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="domains">An array of integers to specify which domains to select.</param>
        public void confirm(int edim, int[] domains) {
            confirm(edim, domains, null);
        }
        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="domains">An array of integers to specify which domains to select.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void confirm(int edim, int[] domains, string targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, edim, domains, targetAxis)));
        }

        /// <summary>
        /// Selects and confirms geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="select">An array of integers to specify what to select.</param>
        /// <param name="confirm">An array of integers to specify what to confirm.</param>
        public void selectAndConfirm(int edim, int[] select, int[] confirm) {
            selectAndConfirm(edim, select, confirm, null);
        }
        /// <summary>
        /// Selects and confirms geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="select">An array of integers to specify what to select.</param>
        /// <param name="confirm">An array of integers to specify what to confirm.</param>
        /// <param name="targetAxis">Specific plotting panel or graphics window to select in targetAxis</param>
        public virtual void selectAndConfirm(int edim, int[] select, int[] confirm, string targetAxis) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                    new XSelectCommand(MainWindow, edim, select, confirm, targetAxis)));
        }

        /// <summary>
        /// Selects geometric entities with a dimension.
        /// </summary>
        /// <param name="edim">The dimension.</param>
        /// <param name="domains">An array of integers to specify which domains to select.</param>
        public void select(int edim, int[] domains) {
            select(edim, domains, true);
        }

        /// <summary>
        /// Hide geometric entities (after first selecting something).
        /// </summary>
        /// <param name="edim">The dimension of the geometric entities to hide.</param>
        /// <param name="entities"> the geometric entities to hide.</param>
        public virtual void hide(int edim, int[] entities) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                                new XShowHideCommand(MainWindow, edim, entities, false)));
        }

        /// <summary>
        /// Show geometric entities (after first selecting something).
        /// </summary>
        /// <param name="edim">The dimension of the geometric entities to show.</param>
        /// <param name="entities"> the geometric entities to show.</param>
        public virtual void show(int edim, int[] entities) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                                new XShowHideCommand(MainWindow, edim, entities, true)));
        }

        /// <summary>
        /// Hide geometric entities (after first selecting something) by specifying
        /// node paths as Strings.
        /// </summary>
        /// <param name="objects">The geometric entities to hide.</param>
        public virtual void hide(String[] objects) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                                new XShowHideCommand(MainWindow, objects, false)));
        }

        /// <summary>
        /// Show geometric entities (after first selecting something) by specifying
        /// node paths as Strings.
        /// </summary>
        /// <param name="objects">The geometric entities to show.</param>
        public virtual void show(String[] objects) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                                new XShowHideCommand(MainWindow, objects, true)));
        }

        /// <summary>
        /// Hide geometric entities by specifying
        /// node paths as Strings.
        /// </summary>
        /// <param name="edim">The dimension of the geometric entities to hide.</param>
        /// <param name="objects">The geometric entities to hide.</param>
        public virtual void hide(int edim, String[][] objects) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                                new XShowHideCommand(MainWindow, edim, objects, false)));
        }

        /// <summary>
        /// Show geometric entities by specifying
        /// node paths as Strings.
        /// </summary>
        /// <param name="edim">The dimension of the geometric entities to show.</param>
        /// <param name="objects">The geometric entities to show.</param>
        public virtual void show(int edim, String[][] objects) {
            Player.Execute(() => MainWindow.CommandManager.Run(
                                new XShowHideCommand(MainWindow, edim, objects, true)));
        }

        /// <summary>
        /// Saves the model to the specified file path.  The locales part of the label file path is passed in here
        /// because it is determined by an explicit call on the side of the test.
        /// NOTE: This method can only be called when the physics interface builder is open
        /// or an application builder/editor. If the physics builder/app/editor is not open,
        /// call action( XAction.OPEN_PHYSICS ) or action( XAction.SWITCH_APPLICATION ) first.
        /// </summary>
        /// <param name="filePath">The model file path.</param>
        public void saveModelFile(string filePath) {

            DirectoryInfo directory = new FileInfo(filePath).Directory;

            if (!directory.Exists)
                directory.Create();

            // Initializing the chooser name to make the actual file path deterministic
            setFileChooserResponse("save", filePath, false);
            action("saveas");
        }

        public void saveModelFile() {
            saveModelFile(getXInfo().getModelsOutputFilePath() + ".mph");
        }

        /// <summary>
        /// Saves the model Script programming code to the specified text file.
        /// NOTE: This method can only be called when the physics interface builder is open
        /// or an application builder/editor. If the physics builder/app/editor is not open,
        /// call action( XAction.OPEN_PHYSICS ) or action( XAction.SWITCH_APPLICATION ) first.
        /// </summary>
        /// <param name="filePath">The model file path.</param>
        public void saveModelHistory(String filePath) {
            XDataCommand command = new XDataCommand(MainWindow, "saveModelHistory");
            command.AddParameter("FilePath", filePath);
            setXData(command);
        }

        public void saveModelJavaHistory() {
            saveModelHistory(getXInfo().getModelJavaOutputFilePath() + ".java");
        }

        /// <summary>
        /// Saves a model image of the current model. Only saves the model thumbnail once
        /// in case other thumbnails are taken.
        /// </summary>
        public void saveModelImage() {
            if (getXInfo().IsModelThumbnailSaved) {
                return;
            }
            docMainAxisImage("modelthumbnail", "large", false, true, true, true);
            getXInfo().IsModelThumbnailSaved = true;
        }

        /// <summary>
        /// Saves a thumbnail of a model file.
        /// </summary>
        /// <param name="modelFilePath">The model file path.</param>
        /// <param name="imageFilePath">The image file path.</param>
        public void saveModelThumbnailOutputFile(String modelFilePath, String imageFilePath) {
            XDataCommand command = new XDataCommand(MainWindow, "saveModelThumbnailOutputFile");
            command.AddParameter("ModelFilePath", modelFilePath);
            command.AddParameter("ImageFilePath", imageFilePath);
            setXData(command);
        }

        /// <summary>
        /// Saves the description of the model to file in the outdir/descriptions directory."
        /// </summary>
        public void saveModelDescription() {
            XDataCommand command = new XDataCommand(MainWindow, "saveModelDescription");
            command.AddParameter("ProductTag", XInfo.ProductTag);
            command.AddParameter("Name", XInfo.Name);
            setXData(command);
        }

        /// <summary>
        /// Makes a referenced image file of the current graphics window.
        /// </summary>
        /// <param name="filename">The file name.</param>
        public void docImage(string filename) {
            XDataCommand command = new XDataCommand(MainWindow, "docImage");
            command.AddParameter("FilePath", getXInfo().getDocFigFilePath(filename));
            command.AddParameter("RecordOnly", true);
            setXData(command);
        }

        /// <summary>
        /// Makes a referenced image file of the current XY plot view.
        /// </summary>
        /// <param name="filename">The file name.</param>
        public void docFeatureViewImage(string filename) {
            if (SystemUtil.GetProperty("cs.tsavefigs", "false").ToLowerInvariant().Equals("false")) {
                return;
            }
        }

        public void docMainAxisImage(string filename, String sizeLabel, bool graphicsOnly,
                bool isModelThumbnail, bool zoomExtents, bool recordOnly) {
            XDataCommand command = new XDataCommand(MainWindow, "docMainAxisImage");
            command.AddParameter("FilePath", getXInfo().getDocFigFilePath(filename));
            command.AddParameter("Size", sizeLabel);
            command.AddParameter("GraphicsOnly", graphicsOnly);
            command.AddParameter("IsModelThumbnail", isModelThumbnail);
            command.AddParameter("ZoomExtents", zoomExtents);
            command.AddParameter("RecordOnly", recordOnly ||
                (SystemUtil.GetProperty("cs.tsavefigs", "false").ToLowerInvariant().Equals("false")));
            setXData(command);
        }

        public void docMainAxisImage(string filename, String sizeLabel, bool graphicsOnly,
                bool isModelThumbnail, bool zoomExtents) {
            docMainAxisImage(filename, sizeLabel, graphicsOnly, isModelThumbnail, zoomExtents, false);
        }

        /// <summary>
        /// Makes a regerenced image file of the main axis window.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="sizeLabel">The size label.</param>
        /// <param name="graphicsOnly">Should only graphics be shown.</param>
        public void docMainAxisImage(string filename, String sizeLabel, bool graphicsOnly) {
            docMainAxisImage(filename, sizeLabel, graphicsOnly, false, false);
        }

        /// <summary>
        /// Makes a regerenced image file of the main axis window.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="sizeLabel">The size label.</param>
        public void docMainAxisImage(string filename, String sizeLabel) {
            docMainAxisImage(filename, sizeLabel, false);
        }

        /// <summary>
        /// Makes a referenced image file of the graphics canvas from the specified graphics view in the geometry sequence
        /// or mesh sequence, i.e. either the Geometry view, or the Mesh view is active in the sequence window.
        /// </summary>
        /// <param name="targetAxis">The target graphics window.</param>
        /// <param name="filename">The file name.</param>
        /// <param name="sizeLabel">The size label.</param>
        /// <param name="graphicsOnly">Should only graphics be shown.</param>
        /// <param name="zoomExtents">Should the image view be zoomed to show all.</param>
        /// <param name="useTemp">Should the image be written to the temporary directory.</param>
        public void docCanvasImage(String targetAxis, string filename, String sizeLabel,
                bool graphicsOnly,  bool zoomExtents, bool useTemp) {

            XDataCommand command = new XDataCommand(MainWindow, "docCanvasImage");
            command.AddParameter("TargetAxis", targetAxis);
            if (useTemp) {
                string name = Path.GetFileNameWithoutExtension(filename);
                char sep = Path.DirectorySeparatorChar;
                command.AddParameter("FilePath", SystemUtil.GetTempDir() + sep + name);
            }
            else {
                command.AddParameter("FilePath", getXInfo().getDocFigFilePath(filename));
            }
            command.AddParameter("Size", sizeLabel);
            command.AddParameter("GraphicsOnly", graphicsOnly);
            command.AddParameter("ZoomExtents", zoomExtents);
            setXData(command);
        }

        /// <summary>
        /// Sets an automatic answer for a procedure accepting yes/no answers.
        /// </summary>
        /// <param name="answer">The answer.</param>
        public void setAutoAnswer(string answer) {
            autoAnswers.AddLast(answer);
            XDataCommand command = new XDataCommand(MainWindow, "setAutoAnswer");
            command.AddParameter("Value", answer);
            setXData(command);
        }

        /// <summary>
        /// Sets an automatic answer for a request handler.
        /// </summary>
        /// <param name="answer">The answer.</param>
        public void setRequestAutoAnswer(string answer) {
            autoRequestAnswers.AddLast(answer);
            XDataCommand command = new XDataCommand(MainWindow, "setRequestAutoAnswer");
            command.AddParameter("Value", answer);
            setXData(command);
        }

        public static string GetAutoAnswer() {
            if (autoAnswers.Count == 0)
                return "MISSINGAUTOANSWER";
            string first = autoAnswers.First();
            autoAnswers.RemoveFirst();
            return first;
        }

        public static string GetRequestAutoAnswer() {
            if (autoRequestAnswers.Count == 0)
                return "MISSINGREQUESTAUTOANSWER";
            string first = autoRequestAnswers.First();
            autoRequestAnswers.RemoveFirst();
            return first;
        }

        /// <summary>
        /// Clears the auto answers list.
        /// </summary>
        /// <returns>the number of items.</returns>
        public static int ClearAutoAnswers() {
            int size = autoAnswers.Count;
            autoAnswers.Clear();
            return size;
        }

        /// <summary>
        /// Clears the request auto answers list.
        /// </summary>
        /// <returns>the number of items.</returns>
        public static int ClearRequestAutoAnswers() {
            int size = autoRequestAnswers.Count;
            autoRequestAnswers.Clear();
            return size;
        }

        /// <summary>
        /// Sets a file chooser response for the next created file chooser dialog.
        /// </summary>
        /// <param name="openOrSave">XFileChooserHandlerFactory.OPEN or XFileChooserHandlerFactory.SAVE</param>
        /// <param name="filename">The file name or path</param>
        /// <param name="productFolderName">Product folder name or null</param>
        /// <param name="categoryFolderName">Category folder name or null</param>
        public virtual void setFileChooserResponse(String openOrSave, String filename, String productFolderName,
                String categoryFolderName, bool isUserAction) {
            Player.Execute(() => setFileChooserResponse(filename));
        }

        /// <summary>
        /// Sets a file chooser response for the next created file chooser dialog.
        /// </summary>
        /// <param name="openOrSave">XFileChooserHandlerFactory.OPEN or XFileChooserHandlerFactory.SAVE</param>
        /// <param name="filename">The file name or path</param>
        /// <param name="productFolderName">Product folder name or null</param>
        /// <param name="categoryFolderName">Category folder name or null</param>
        public virtual void setFileChooserResponse(String openOrSave, String filename, String productFolderName,
                String categoryFolderName) {
            setFileChooserResponse(openOrSave, filename, productFolderName, categoryFolderName, true/*is user action*/);
        }

        /// <summary>
        /// Sets a file chooser response for the next created file chooser dialog.
        /// </summary>
        /// <param name="openOrSave">XFileChooserHandlerFactory.OPEN or XFileChooserHandlerFactory.SAVE</param>
        /// <param name="filename">The file name or path</param>
        /// <param name="isUserAction">true if is user action</param>
        public virtual void setFileChooserResponse(String openOrSave, String filename, bool isUserAction) {
            Player.Execute(() => setFileChooserResponse(filename));
        }

        /// <summary>
        /// Sets a file chooser response for the next created file chooser dialog.
        /// </summary>
        /// <param name="openOrSave">XFileChooserHandlerFactory.OPEN or XFileChooserHandlerFactory.SAVE</param>
        /// <param name="filename">The file name or path</param>
        public virtual void setFileChooserResponse(String openOrSave, String filename) {
            setFileChooserResponse(openOrSave, filename, true/*is user action*/);
        }

        /* Warning this is not backwards compatible because
        //it does not take into account productFolderName or
        //categoryFolderName */
        public virtual void setFileChooserResponse(string filename) {
            fileChooserResponses.AddLast(filename);
        }

        public static string GetFileChooserResponse() {
            if (fileChooserResponses.Count == 0)
                return "MISSINGFILECHOOSERRESPONSE";
            string first = fileChooserResponses.First();
            fileChooserResponses.RemoveFirst();
            return first;
        }

        public static int ClearFileChooserResponses() {
            int size = fileChooserResponses.Count;
            fileChooserResponses.Clear();
            return size;
        }

        /// <summary>
        /// Gets the stored application library directory.
        /// </summary>
        /// <returns>The default browser start location.</returns>
        public static string GetDefaultBrowserStartLocation() {
            return defaultBrowserStartLocation;
        }

        /// <summary>
        /// Clears the stored default browser start location.
        /// </summary>
        public static void ClearDefaultBrowserStartLocation() {
            defaultBrowserStartLocation = null;
        }

        /// <summary>
        /// Sets the context in the ribbon.
        /// </summary>
        /// <param name="name">The name of the ribbon.</param>
        public virtual void setToolbarContext(String name) {
            Player.Execute(() => MainWindow.MainView.SelectRibbonTab(name));
        }

        /// <summary>
        /// Performs an action in a window.
        /// </summary>
        /// <param name="windowTag">The window tag.</param>
        /// <param name="actionName">The action tag.</param>
        public virtual void windowAction(string windowTag, string actionName) {
            Player.Execute(() => WidgetUtil.RunAction(
                            MainWindow, actionName, windowTag, "WINDOW", null, null, true, null, true, true));
        }

        public bool isWindowActionSelected(string windowTag, string actionName) {
            bool isSelected = false;
            Player.Execute(() => {
                CommandAnswer answer = MainWindow.CommandManager.RunAndWait(new GetActionStateCommand(
                                MainWindow, windowTag, actionName));
                isSelected = answer.Action != null && answer.Action.IsSelected;
            });
            return isSelected;
        }

        /// <summary>
        /// Performs an entity rename.
        /// </summary>
        /// <param name="name">The new name.</param>
        public void renameEntity(string name) {
            action("rename_entity");
            XDialog dlg = dialog("renameentity");
            dlg.setText("name", name);
            dlg.clickPushButton("ok");
        }

        /// <summary>
        /// Closes the connected CAD model.
        /// </summary>
        /// <returns>True if it was closed.</returns>
        public bool cadClose() {
            XDataCommand command = new XDataCommand(MainWindow, "cadClose");
            return getXData(command).BooleanValue;
        }

        /// <summary>
        /// Closes the connected CAD program.
        /// </summary>
        /// <returns>True if it was closed.</returns>
        public bool cadQuit() {
            XDataCommand command = new XDataCommand(MainWindow, "cadQuit");
            return getXData(command).BooleanValue;
        }

        /// <summary>
        /// Saves the connected CAD model as the specified RENNETOR model.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public void cadSaveModel(string fileName) {
            XDataCommand command = new XDataCommand(MainWindow, "cadSaveModel");
            command.AddParameter("fileName", fileName);
            getXData(command);
        }

        /// <summary>
        /// Opens and connects a CAD model to the current RENNETOR model.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public void cadOpenModel(String fileName) {
            XDataCommand command = new XDataCommand(MainWindow, "cadOpenModel");
            command.AddParameter("fileName", fileName);
            getXData(command);
        }

        /// <summary>
        /// Gets the view limits of the camera.
        /// </summary>
        /// <returns>An array of view limits.</returns>
        public float[] getViewLimitsOfCamera() {
            return getXData(new XDataCommand(MainWindow, "getViewLimitsOfCamera")).FloatArray;
        }

        /// <summary>
        /// Gets the log limits of the axes.
        /// </summary>
        /// <returns>An array of the log limits.</returns>
        public bool[] getIsLogOfAxis() {
            return getXData(new XDataCommand(MainWindow, "getIsLogOfAxis")).BooleanArray;
        }

        /// <summary>
        /// Gets whether the camera axis are equal.
        /// </summary>
        /// <returns>True if the axis are equal.</returns>
        public bool getAxisEqualOfCamera() {
            return getXData(new XDataCommand(MainWindow, "getAxisEqualOfCamera")).BooleanValue;
        }

        /// <summary>
        /// Gets the spacing of the axes.
        /// </summary>
        /// <returns>An array of doubles.</returns>
        public double[] getSpacingOfAxis() {
            return getXData(new XDataCommand(MainWindow, "getSpacingOfAxis")).DoubleArray;
        }

        /// <summary>
        /// Gets the extra x values of the axes.
        /// </summary>
        /// <returns>An array of doubles.</returns>
        public double[] getExtraXOfAxis() {
            return getXData(new XDataCommand(MainWindow, "getExtraXOfAxis")).DoubleArray;
        }

        /// <summary>
        /// Gets the font family of the report.
        /// </summary>
        /// <returns> the family of the font</returns>
        public string getCurrentFontFamily() {
            return getXData(new XDataCommand(MainWindow, "getCurrentFontFamily")).StringValue;
        }

        /// <summary>
        /// Gets the font size of the report.
        /// </summary>
        /// <returns>the size of the font</returns>
        public int getCurrentFontSize() {
            return getXData(new XDataCommand(MainWindow, "getCurrentFontSize")).IntegerValue;
        }

        /// <summary>
        /// Hides all views whose names start with the provided tag.
        /// </summary>
        /// <param name="tag">the name of the views</param>
        public void hideViews(string tag) {
            Player.Execute(() => {
                foreach (IDesktopView view in MainWindow.MainView.GetViewsStartingWith(tag)) {
                    MainWindow.MainView.RequestClose(view.GetViewContainerTag());
                }
            });
        }

        /// <summary>
        /// Check if the desktop has the specific view on it.
        /// </summary>
        /// <param name="viewTag">X-tag</param>
        /// <returns>true if the view is found on desktop</returns>
        public bool hasView(string viewTag) {
            bool hasView = false;
            Player.Execute(() => hasView = MainWindow.MainView.GetView(viewTag) != null);
            return hasView;
        }

        /// <summary>
        /// Clears the cached data from the disk and memory cache.
        /// </summary>
        public void expungeAllFromMemoryOfCacheManager() {
            setXData(new XDataCommand(MainWindow, "expungeAllFromMemoryOfCacheManager"));
        }

        /// <summary>
        /// Returns the number of cache misses.
        /// </summary>
        /// <returns> the number of cache misses</returns>
        public int getCacheMisses() {
            return getXData(new XDataCommand(MainWindow, "getCacheMisses")).IntegerValue;
        }

        /// <summary>
        /// Returns the number of cache hits.
        /// </summary>
        /// <returns> the number of cache hits</returns>
        public int getCacheHits() {
            return getXData(new XDataCommand(MainWindow, "getCacheHits")).IntegerValue;
        }

        /// <summary>
        /// Deletes the specified column from the given table.
        /// </summary>
        /// <param name="tableTag">The table's xtag</param>
        /// <param name="columnIndex">The index of the column to delete</param>
        public virtual void deleteTableColumn(String tableTag, int columnIndex) {
            XDataCommand command = new XDataCommand(MainWindow, "deleteTableColumn");
            command.AddParameter("TableTag", tableTag);
            command.AddParameter("ColumnIndex", columnIndex);
            setXData(command);
        }

        /// <summary>
        /// Returns the number of 3D graphics renderings done.
        /// </summary>
        /// <returns> the number of 3D graphics renderings done</returns>
        public int getCanvas3dRenderCounter() {
            return getXData(new XDataCommand(MainWindow, "getCanvas3dRenderCounter")).IntegerValue;
        }

        /// <summary>
        /// Returns the locale-independent context menu items for the model tree.
        /// </summary>
        /// <returns> the locale-independent context menu items for the model tree</returns>
        public List<String> getCommonContextMenuItemsOfModelTree() {
            return new List<string>(getXData(
                            new XDataCommand(MainWindow, "getCommonContextMenuItemsOfModelTree")).
                    StringArray);
        }

        /// <summary>
        /// Returns the current GUI view.
        /// </summary>
        /// <returns>The current GUI view type.</returns>
        public string getGuiViewType() {
            return getXData(new XDataCommand(MainWindow, "getGuiViewType")).StringValue;
        }

        /// <summary>
        /// Selects all tree nodes in the model tree.
        /// </summary>
        public virtual void selectAllNodes() {
            selectAllNodes(new XNodeSelectAllHandler());
        }

        private void selectAllNodes(XNodeSelectHandler nodeHandler) {
            ModelBuilder modelBuilder = MainWindow.ModelBuilder;
            foreach (TreeViewItemModel item in modelBuilder.Children) {
                selectAllNodes(item, nodeHandler);
            }
        }

        private void selectAllNodes(TreeViewItemModel treeViewItemModel,
                XNodeSelectHandler nodeHandler) {
            if (!treeViewItemModel.IsExpanded) {
                expandTree(treeViewItemModel.Tag);
            }
            if (nodeHandler.doSelect(treeViewItemModel.Tag)) {
                modelTree(treeViewItemModel.Tag);
                nodeHandler.selectAction(treeViewItemModel.Tag);
            }
            if (nodeHandler.selectChildren(treeViewItemModel.Tag)) {
                foreach (var item in new List<TreeViewItemModel>(treeViewItemModel.Children)) {
                    selectAllNodes(item, nodeHandler);
                }
            }
        }

        /// <summary>
        /// Selects all tree nodes in the model tree that are plot groups.
        /// </summary>
        public void selectAllPlotGroups() {
            selectAllNodes(new XPlotGroupSelectAllHandler());
        }

        /// <summary>
        /// Selects all tree nodes in the model tree that are plot groups and clicks OK in the Export Image
        /// dialog that displays for each exported plot.
        /// </summary>
        /// <param name="outFileName"> The name of the exported file, but <b>not</b> the name of the format, like
        /// 'File Name:' or 'External File Name:' since these differ in the two export dialogs</param>
        public void selectAllPlotGroupsAndExportImage(string outFileName) {
            selectAllNodes(new XPlotGroupSelectAllHandler(this, outFileName));
        }

        /// <summary>
        /// Compiles the model java history.
        /// </summary>
        /// <param name="javaHistoryFilePath">The Java history file path.</param>
        public void compileModelJavaHistory(String javaHistoryFilePath) {
            XDataCommand command = new XDataCommand(MainWindow, "compileModelJavaHistory");
            command.AddParameter("FilePath", javaHistoryFilePath);
            NModelData data = getXData(command);
            string msg = data != null ? data.StringValue: "";
            if (msg != null && msg.Length > 0) {
                throw new CsException("#Compilation of model Java history failed.\n\n" + msg);
            }
        }

        public void runCompareModels() {
            XDataCommand command = new XDataCommand(MainWindow, "compareModels");
            command.AddParameter("Name", getXInfo().Name);
            command.AddParameter("Class", getXInfo().TestClass);
            command.AddParameter("ReferenceFilePath", getXInfo().getReferenceFilePath());
            NModelData data = getXData(command);
            string msg = data != null ? data.StringValue : "";

            if (msg != null && msg.Length > 0) {
                throw new CsException("#Model comparison test failed.\n\n" + msg);
            }
        }

        /// <summary>
        /// Saves all output.
        /// </summary>
        public virtual void saveOutput() {
            if (SystemUtil.GetProperty("cs.tsave", "true").ToLowerInvariant().Equals("false")) {
                return;
            }

            ensureMainWindowIsActive();

            char sep = Path.DirectorySeparatorChar;
            string name = getXInfo().Name;
            string productTag = getXInfo().ProductTag;

            holdXRecording();

            // Save model image from main graphics.
            saveModelImage();

            // Save model description in outdir/descriptions directory.
            saveModelDescription();

            try {
                String modelType = getModelType();
                ModelType type;
                try {
                    type = (ModelType)Enum.Parse(typeof(ModelType), modelType, true/*ignore case*/);
                }
                catch (Exception) {
                    throw new ArgumentException("Unsupported model type: '" + modelType + "'.");
                }

                switch (type) {
                    case ModelType.DESIGN:
                        if (doSave("physics")) {
                            string ext = ".mphphb";
                            String path = SystemUtil.GetOutputRootDir("builder") +
                                    sep + productTag + sep + name + ext;
                            saveModelFile(path);
                        }
                        break;
                    case ModelType.APPLICATION:
                        if (doSave("applications")) {
                            string ext = ".mphapp";
                            // Save file, where the name of the file equals the name of the model - e.g. current app.
                            String path = SystemUtil.GetOutputRootDir("applications")
                                    + sep + productTag  + sep + name + ext;
                            saveModelFile(path);
                        }
                        break;
                    case ModelType.MODEL:
                    case ModelType.APPLICATION_MODEL:
                        if (doSave ("xmlx")) {
                            // XmlX .
                            String productDir = SystemUtil.GetOutputRootDir("xmlx")
                                    + sep + productTag;

                            // Must create, or has no effect.
                            if (!Directory.Exists(productDir)) {
                                Directory.CreateDirectory(productDir);
                            }
                            String outname = productDir + sep + name + ".xml";
                            setFileChooserResponse(outname);
                            action("savexmlxfile");
                        }
                        if (doSave("modeljava")) {
                            // Model Java.
                            saveModelJavaHistory();
                            String path = SystemUtil.GetOutputRootDir("modeljava") + sep +
                                    productTag + sep + name + ".java";
                            compileModelJavaHistory(path);
                        }
                        if (doSave("modelm")) {
                            // Model M.
                            String outname = SystemUtil.GetOutputRootDir("modelm") + sep +
                                    productTag + sep + name;
                            saveModelHistory(outname + ".m");
                        }
                        // Save computation time
                        if (doSave("solutiontime")) {
                            try {
                                // Witing model solution computation time to file
                                String timesDir = SystemUtil.GetOutputRootDir("times") + sep + getXInfo().ProductTag;
                                Directory.CreateDirectory(timesDir);

                                using (StreamWriter logWriter = File.AppendText(timesDir + Path.DirectorySeparatorChar + "times.txt")) {
                                    logWriter.WriteLine(GetSolutionInfoString());
                                    // flush to file
                                    logWriter.Close();
                                }
                            } catch (Exception e) {
                                throw new CsException("Error while writing solution times.", e);
                            }
                        }
                        if (doSave("models") && SystemUtil.GetProperty("cs.testgeomrep", "rennetor").ToLowerInvariant().Equals("rennetor")) {
                            // Model.
                            String outname = SystemUtil.GetOutputRootDir("models")
                                    + sep + productTag + sep + name + ".mph";
                            saveModelFile(outname);

                            // Output thumbnail.
                            if (doSave("thumbnails")) {
                                String thumbPath = SystemUtil.GetOutputRootDir("thumbnails") + sep +
                                        "models" + "." + productTag + sep + name + ".png";
                                saveModelThumbnailOutputFile(outname, thumbPath);
                            }

                            // Save compct model.
                            if (!SystemUtil.GetProperty("cs.tsavecompact", "true").ToLowerInvariant().Equals("false")) {
                                String compactTesterDir = SystemUtil.GetProperty(
                                        "cs.toutputroot.compact",
                                        SystemUtil.GetOutputRootDir("models") + sep + "compact");
                                String compactOutname = compactTesterDir + sep + productTag + sep + name + ".mph";
                                clearMeshesAndSolutions();
                                try {
                                    modelTree("//@modelNode/@modelNodes[key='comp1']/@value");
                                }
                                catch (Exception) {
                                }
                                saveModelFile(compactOutname);
                                openModel(outname, false);
                            }

                        }
                        break;
                }
            } finally {
                resumeXRecording();
            }
        }

        /// <summary>
        /// Gets the model type.
        /// </summary>
        /// <returns>A string with the model type.</returns>
        public string getModelType() {
            XDataCommand command = new XDataCommand(MainWindow, "getModelType");
            return getXData(command).StringValue;
        }

        /// <summary>
        /// Signals the server that the test is done.
        /// </summary>
        public void tearDown() {
            XDataCommand command = new XDataCommand(MainWindow, "tearDown");
            setXData(command);
        }

        protected void resumeXRecording() {
            XDataCommand resomeXRecordingCmd = new XDataCommand(MainWindow, "resumeXRecording");
            setXData(resomeXRecordingCmd);
        }

        /// <summary>
        /// If the running X object is already connected, resets any stateful information that could cause a test case to fail. Usually using for the swarm of tests.
        /// </summary>
        void resetRunningX() {
            XDataCommand cmd = new XDataCommand(MainWindow, "resetRunningX");
            setXData(cmd);
        }

        /// <summary>
        /// Set auto answer "YES" twice for the upcomming in-test dialogs "Clear meshes and solutions" then "Convert to a compact model without line and material links".
        /// </summary>
        void clearMeshesAndSolutions() {
            setAutoAnswer("YES");
            setAutoAnswer("YES");
            XDataCommand cmd = new XDataCommand(MainWindow, "clearMeshesAndSolutions");
            setXData(cmd);
        }

        /// <summary>
        /// Converts the SolutionInfo to String
        /// </summary>
        string GetSolutionInfoString() {
            XDataCommand command = new XDataCommand(MainWindow, "getSolutionInfoString");
            command.AddParameter("ProductTag", XInfo.ProductTag);
            command.AddParameter("Name", XInfo.Name);
            command.AddParameter("SolutionTimeInfo", XInfo.SolutionInfo);
            return getXData(command).StringValue;
        }

        private bool doSave(String type) {
            if (type.Equals("modeljava") && getXInfo().Name.Contains("compression_ignition"))
                return false;
            return !SystemUtil.GetProperty("cs.tsave" + type, "false").ToLowerInvariant().Equals("false");
        }

        public void CallExternalBridge(string command, string[] parameters) {
            MainWindow.MainView.ExternalBridge.HandleTestCommand(command, parameters);
        }

        /// <summary>
        /// Sets the number of labels shown in the node labels
        /// </summary>
        /// <param name="nodeLabelsToShow">array describing the node label parts to show</param>
        public void setNodeLabelPartsToShow(string[] nodeLabelsToShow) {
            XTCDataCommand command = new XTCDataCommand(MainWindow, "setNodeLabelPartsToShow");
            command.AddParameter("NodeLabelPartsToShow", nodeLabelsToShow);
            setXData(command);
        }

        public void stopDocumentationServer() {
            setXData(new XDataCommand(MainWindow, "stopDocumentationServer"));
        }

        /// <summary>
        /// The model types.
        /// </summary>
        private enum ModelType {
            MODEL,
            APPLICATION_MODEL,
            APPLICATION,
            DESIGN
        };
    }
}
