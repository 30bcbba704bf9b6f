/*
 * Mirrors desktop operations into a documentation generator: most overrides first run the base
 * behaviour, then, inside Player.Execute, build a Bridge.XDocGenCommand named after the operation,
 * attach its arguments and run it through MainWindow.CommandManager. startX sends "Start" with the
 * path of the output XML file, and saveOutput sends "Finish" while recording is held, so a run is
 * framed by those two commands. modelTree and deleteTableColumn send their command before calling
 * base, while dialog and startX never call base. Optional values such as targetAxis or context are
 * left out of the argument list when null. User-action flags and two properties decide whether
 * some commands are sent at all.
 */
using System;
using System.Windows;
using Rennetor.Command;
using Rennetor.Util;
using Communication.Util;

namespace IxteTia.XFiles
{
    /// <summary>
    /// The behaviour of a Desktop Application as object as defined in the Desktop X API. 
    /// Each action is also sent as a command to the documentation generator.
    /// </summary> 
    public class XDocGen : XDesktop
    {
        /// <summary>
        /// Tag of the desktop last reported; it starts as "mainwindow", so switching to that tag
        /// first produces no comment.
        /// </summary>
        private string currentActiveDesktop = "mainwindow";

        public XDocGen(MainWindow mainWindow)
            : base(mainWindow)
        {
        }

        public override XDesktop getDesktop()
        {
            return this;
        }

        /// <summary>
        /// Base always runs first; only a change of tag is recorded, as a comment that names the
        /// desktop by its window title.
        /// </summary>
        public override void setActiveDesktop(string tag)
        {
            base.setActiveDesktop(tag);

            // Repeated calls with the same tag stop here, so a switch is commented once until
            // another tag is set.
            if (currentActiveDesktop == tag)
                return;

            currentActiveDesktop = tag;

            // Falls back to the tag itself when no matching window whose MainView is a Window is
            // found; if several match, the last one in the window manager wins.
            string title = tag;
            Player.Execute(() =>
            {
                foreach (MainWindow window in App.DesktopApplication.WindowManager)
                {
                    if (window.XTag == tag && window.MainView is Window)
                    {
                        title = ((Window)window.MainView).Title;
                    }
                }
            });

            // Goes through this class's own comment override, so the text reaches both
            // base.comment and the generator as a "comment" command.
            comment("Switch to the " + title + " desktop.");
        }
        /// <summary>
        /// Sends "Start" with the DocXMLFilePath parameter, creating the output directory first if
        /// needed.
        /// </summary>
        public override void startX()
        {
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "Start");
                
                // again generate the name with optional prefix that will be
                // used to produce the output XML file
                char separator = System.IO.Path.DirectorySeparatorChar;
                XInfo xinfo = getXInfo();
                string sourceFile = xinfo.Name;
                string prefix = xinfo.OutputSubdirectory;
                // For example, with prefix "sub" and name "model" the path is root/sub/model.xml;
                // a null or empty prefix gives root/model.xml.
                string docXMLFile = SystemUtil.GetOutputRootDir("docxml") + separator + ((prefix != null && prefix.Length > 0) ? prefix + separator : "") + sourceFile + ".xml";

                // make sure that the directory exists
                string outputDirectory = System.IO.Path.GetDirectoryName(docXMLFile);
                // Any failure to create the directory is rethrown as an Exception that names the
                // directory, and no "Start" command is sent.
                if (!System.IO.Directory.Exists(outputDirectory))
                {
                    try { System.IO.Directory.CreateDirectory(outputDirectory); }
                    catch (Exception) { throw new Exception("Failed to create directory for storing DocXML file: " + outputDirectory + "."); }
                }

                command.AddParameter("DocXMLFilePath", docXMLFile);
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Skipped entirely, including base.saveOutput, when the cs.tsave property equals "false"
        /// in any letter case; any other value, or the default "true", saves.
        /// </summary>
        public override void saveOutput()
        {
            if (SystemUtil.GetProperty("cs.tsave", "true").ToLowerInvariant().Equals("false"))
                return;

            try
            {
                // "Finish" is sent between holdXRecording and resumeXRecording.
                holdXRecording();
                Player.Execute(() =>
                     {
                         var command = new Bridge.XDocGenCommand(MainWindow, "Finish");
                         MainWindow.CommandManager.Run(command);
                     });
            }
            finally
            {
                // Runs even if sending "Finish" throws, so recording is always resumed and the
                // base output is still saved.
                resumeXRecording();
                base.saveOutput();
            }
        }

        /// <summary>
        /// Does not call base; it builds an XDialogDocGen bound to this desktop and records a
        /// "dialog" command with the tag.
        /// </summary>
        public override XDialog dialog(string tag)
        {
            XDialog dialog = null;

            Player.Execute(() =>
            {
                dialog = new XDialogDocGen(tag, getDesktop());
                var command = new Bridge.XDocGenCommand(MainWindow, "dialog");
                command.AddObjectArguments(tag);
                MainWindow.CommandManager.Run(command);
            });

            // Stays null unless the Execute callback has run by the return.
            return dialog;
        }

        /// <summary>
        /// Passing null context routes through the two-argument override below, which sends the tag
        /// alone.
        /// </summary>
        public override void action(string actionTag)
        {
            action(actionTag, null);
        }
        public override void action(string actionTag, string context)
        {
            base.action(actionTag, context);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "action");
                // With null context only the tag is sent, so the generator receives one argument
                // instead of two.
                if (context != null)
                {
                    command.AddObjectArguments(actionTag, context);
                }
                else
                {
                    command.AddObjectArguments(actionTag);
                }
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Every comment is recorded twice over: once by the base class and once as a "comment"
        /// command.
        /// </summary>
        public override void comment(string text)
        {
            base.comment(text);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "comment");
                command.AddObjectArguments(text);
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void openModel(string filePath, bool isUserAction, bool inApplicationLibrary)
        {
            base.openModel(filePath, isUserAction, inApplicationLibrary);

            // Base always opens the model; only user actions are sent to the generator, with all
            // three arguments.
            if (!isUserAction)
                return;

            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "openModel");
                command.AddObjectArguments(filePath, isUserAction, inApplicationLibrary);
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// The command is sent before base.modelTree runs, the reverse of the order used by most
        /// overrides.
        /// </summary>
        public override void modelTree(params String[] tags)
        {
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "modelTree");
                // Wrapped so the string array arrives as one argument; a string[] alone converts
                // to object[] and a params object[] parameter would take it as the whole argument
                // list.
                command.AddObjectArguments(new object[] { tags });
                MainWindow.CommandManager.Run(command);
            });
            base.modelTree(tags);
        }

        public override void expandTree(string modelEntityTag)
        {
            base.expandTree(modelEntityTag);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "expandTree");
                command.AddObjectArguments(modelEntityTag);
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void collapseTree(string modelEntityTag)
        {
            base.collapseTree(modelEntityTag);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "collapseTree");
                command.AddObjectArguments(modelEntityTag);
                MainWindow.CommandManager.Run(command);
            });
        }
        /// <summary>
        /// The select, confirm and selectAndConfirm overloads all share this pattern: base first,
        /// then a command carrying the same arguments, with targetAxis appended only when it is not
        /// null.
        /// </summary>
        public override void select(string[] objects, bool confirm, string targetAxis)
        {
            base.select(objects, confirm, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "select");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(objects, confirm, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(objects, confirm);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void confirm(string[] objects, string targetAxis)
        {
            base.confirm(objects, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "confirm");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(objects, targetAxis);
                }
                else
                {
                    // A lone string array is wrapped for the same reason as in modelTree; with
                    // targetAxis present the array is already one of two arguments.
                    command.AddObjectArguments(new object[] { objects });
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void selectAndConfirm(string[] select, string[] confirm, string targetAxis)
        {
            base.selectAndConfirm(select, confirm, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "selectAndConfirm");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(select, confirm, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(select, confirm);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void select(int edim, string[][] objects, bool confirm, string targetAxis)
        {
            base.select(edim, objects, confirm, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "select");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(edim, objects, confirm, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(edim, objects, confirm);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void select(string[][] objects, string targetAxis)
        {
            base.select(objects, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "select");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(objects, targetAxis);
                }
                else
                {
                    // A string[][] also converts to object[], so it is wrapped like the
                    // one-dimensional arrays.
                    command.AddObjectArguments(new object[] { objects });
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void confirm(int edim, string[][] objects, string targetAxis)
        {
            base.confirm(edim, objects, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "confirm");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(edim, objects, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(edim, objects);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void selectAndConfirm(int eDim, string[][] select, string[][] confirm, string targetAxis)
        {
            base.selectAndConfirm(eDim, select, confirm, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "selectAndConfirm");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(eDim, select, confirm, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(eDim, select, confirm);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        /// <summary>
        /// An int[] cannot convert to object[], so the domain arrays here need no wrapping.
        /// </summary>
        public override void select(int edim, int[] domains, bool confirm, string targetAxis)
        {
            base.select(edim, domains, confirm, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "select");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(edim, domains, confirm, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(edim, domains, confirm);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void confirm(int edim, int[] domains, string targetAxis)
        {
            base.confirm(edim, domains, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "confirm");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(edim, domains, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(edim, domains);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        public override void selectAndConfirm(int edim, int[] select, int[] confirm, string targetAxis)
        {
            base.selectAndConfirm(edim, select, confirm, targetAxis);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "selectAndConfirm");
                if (targetAxis != null)
                {
                    command.AddObjectArguments(edim, select, confirm, targetAxis);
                }
                else
                {
                    command.AddObjectArguments(edim, select, confirm);
                }
                MainWindow.CommandManager.Run(command);
            });
        }
        /// <summary>
        /// The hide and show overloads record the same name for every argument shape, so the
        /// generator tells them apart only by argument types and count.
        /// </summary>
        public override void hide(int edim, int[] entities)
        {
            base.hide(edim, entities);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "hide");
                command.AddObjectArguments(edim, entities);
                MainWindow.CommandManager.Run(command);
            });
        }

        public override void show(int edim, int[] entities)
        {
            base.show(edim, entities);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "show");
                command.AddObjectArguments(edim, entities);
                MainWindow.CommandManager.Run(command);
            });
        }

        public override void hide(string[] objects)
        {
            base.hide(objects);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "hide");
                // Wrapped so the single string array is one argument rather than the argument
                // list.
                command.AddObjectArguments(new object[] { objects });
                MainWindow.CommandManager.Run(command);
            });
        }

        public override void show(string[] objects)
        {
            base.show(objects);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "show");
                command.AddObjectArguments(new object[] { objects });
                MainWindow.CommandManager.Run(command);
            });
        }

        public override void hide(int edim, string[][] objects)
        {
            base.hide(edim, objects);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "hide");
                command.AddObjectArguments(edim, objects);
                MainWindow.CommandManager.Run(command);
            });
        }

        public override void show(int edim, string[][] objects)
        {
            base.show(edim, objects);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "show");
                command.AddObjectArguments(edim, objects);
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Base always applies the context; the command is sent only when the
        /// cs.trecordtoolbarcontext property equals "true" in any letter case, and it defaults to
        /// "false".
        /// </summary>
        public override void setToolbarContext(string name)
        {
            base.setToolbarContext(name);
            if (SystemUtil.GetProperty("cs.trecordtoolbarcontext", "false").ToLowerInvariant().Equals("true"))
            {
                Player.Execute(() =>
                {
                    var command = new Bridge.XDocGenCommand(MainWindow, "setToolbarContext");
                    command.AddObjectArguments(name);
                    MainWindow.CommandManager.Run(command);
                });
            }
        }

        public override void refreshMenuInLocalToolbar(string windowTag, string menuTag)
        {
            base.refreshMenuInLocalToolbar(windowTag, menuTag);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "refreshMenuInLocalToolbar");
                command.AddObjectArguments(windowTag, menuTag);
                MainWindow.CommandManager.Run(command);
            });
        }

        public override void windowAction(string windowTag, string actionName)
        {
            base.windowAction(windowTag, actionName);
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "windowAction");
                command.AddObjectArguments(windowTag, actionName);
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Base always receives the response; only user actions are sent, so the flag recorded is
        /// always true.
        /// </summary>
        public override void setFileChooserResponse(string openOrSave, string filename, string productFolderName, string categoryFolderName, bool isUserAction)
        {
            base.setFileChooserResponse(openOrSave, filename, productFolderName, categoryFolderName, isUserAction);
            if (!isUserAction)
                return;

            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "setFileChooserResponse");
                command.AddObjectArguments(openOrSave, filename, productFolderName, categoryFolderName, isUserAction);
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Treated as a user action, so the response is always recorded.
        /// </summary>
        public override void setFileChooserResponse(string openOrSave, string filename, string productFolderName, string categoryFolderName)
        {
            setFileChooserResponse(openOrSave, filename, productFolderName, categoryFolderName, true);
        }

        public override void setFileChooserResponse(string openOrSave, string fileName, bool isUserAction)
        {
            base.setFileChooserResponse(openOrSave, fileName, isUserAction);
            if (!isUserAction)
                return;

            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "setFileChooserResponse");
                command.AddObjectArguments(openOrSave, fileName, isUserAction);
                MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Treated as a user action by passing true, so the response is always recorded.
        /// </summary>
        public override void setFileChooserResponse(string openOrSave, string fileName)
        {
            setFileChooserResponse(openOrSave, fileName, true);
        }

        /// <summary>
        /// The column deletion is recorded before base.deleteTableColumn runs, as in modelTree.
        /// </summary>
        public override void deleteTableColumn(string widgetTag, int colIndex)
        {
            Player.Execute(() =>
            {
                var command = new Bridge.XDocGenCommand(MainWindow, "deleteTableColumn");
                command.AddObjectArguments(widgetTag, colIndex);
                MainWindow.CommandManager.Run(command);
            });

            base.deleteTableColumn(widgetTag, colIndex);
        }
    }
}
