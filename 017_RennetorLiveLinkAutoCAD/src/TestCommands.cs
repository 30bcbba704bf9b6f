using System;
using System.ComponentModel.Composition;
using Autodesk.AutoCAD.Runtime;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD
{
    /// <summary>
    /// The test commands CMPH_OPEN, CMPH_CLOSE and CMPH_QUIT: open FileName, close the active drawing, close all
    /// drawings and quit AutoCAD through the drawing operations. A failure raises the matching error event;
    /// quitting allows the zero document state first and stops it again when quitting fails.
    /// </summary>
    [PartMetadata("RennetorVersion", "5.0")]
    public class TestCommands : ITestAutomation
    {
        private static IDwgOperations _Operations;
        private IOperationsLog _OperationsLog = OperationsLog.Instance;

        public TestCommands()
        {
            _OperationsLog.AddToLog("test commands setting the listener to this");
            TestCommandListener.Instance.Commands = this;
        }

        // kept for the instances AutoCAD creates when a test command is typed
        [Import]
        public IDwgOperations _DwgOperations { get { return _Operations; } set { _Operations = value; } }

        public string FileName { get; set; }

        public event EventHandler AutocadCommandsErrorCloseFailed;
        public event EventHandler AutocadCommandsErrorOpenFailed;
        public event EventHandler AutocadCommandsErrorQuitFailed;
        public event EventHandler AllowZeroDocumentsCommand;
        public event EventHandler StopZeroDocumentsCommand;

        [CommandMethod("CMPH_OPEN", CommandFlags.Session)]
        public void CMPH_OPEN()
        {
            _OperationsLog.AddToLog("CMPH_OPEN command");
            _DwgOperations.OpenFile(FileName);
            if (!_DwgOperations.LastOperation.Success) OnEvent(AutocadCommandsErrorOpenFailed);
        }

        [CommandMethod("CMPH_CLOSE", CommandFlags.Session)]
        public void CMPH_CLOSE()
        {
            _OperationsLog.AddToLog("CMPH_CLOSE command");
            _DwgOperations.CloseDwg(Active.ActiveDocument);
            if (!_DwgOperations.LastOperation.Success) OnEvent(AutocadCommandsErrorCloseFailed);
        }

        [CommandMethod("CMPH_QUIT", CommandFlags.Session)]
        public void CMPH_QUIT()
        {
            _OperationsLog.AddToLog("CMPH_QUIT command");
            OnEvent(AllowZeroDocumentsCommand);
            _DwgOperations.CloseAutoCad();
            if (!_DwgOperations.LastOperation.Success)
            {
                OnEvent(StopZeroDocumentsCommand);
                OnEvent(AutocadCommandsErrorQuitFailed);
            }
        }

        private void OnEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
