/*
 * Provides two AutoCAD commands: one opens the parameter palette and one opens a help page. The
 * constructor registers this instance with the shared command listener and takes the listener's
 * transaction manager, which is later passed to the palette.
 */
using Autodesk.AutoCAD.Runtime;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Gui;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD
{
    [PartMetadata("RennetorVersion","5.0")]
    public class AutoCadCommands:IAutoCadCommands
    {
        //AutoCad Commands:
        //Interface Methods:  
        public CommandListener _Listener { get; set; }
        public ITransactionManager _TransactionManager { get; set; }
        private IOperationsLog _OperationsLog = OperationsLog.Instance;


        //Methods:
        public AutoCadCommands() { Initialize();}
        /// <summary>
        /// Hands this object to the listener singleton, then copies the listener's transaction
        /// manager. That manager may be null, in which case it is only left unlogged, and a null
        /// manager still reaches the palette.
        /// </summary>
        private void Initialize()
        {
            _OperationsLog.AddToLog("autocad commands setting the listener to this");
            _Listener = CommandListener.Instance;
            _Listener.Commands = this;
            _TransactionManager = _Listener.TransactionManager;
            if (_TransactionManager != null) _OperationsLog.AddToLog("transaction manager available");
        }

        [CommandMethod("CMPH_PARAMS")]
        public void CMPH_PARAMS() {
            _OperationsLog.AddToLog("cs_params command");
            
            // The palette object is built once per command instance and reused. Each later call
            // only runs Show, which rebuilds the underlying palette set every time.
            if (_Palette == null)
            {
                _Palette = new ParameterPalette(_TransactionManager);
            }
            _Palette.Show();
        }


        [CommandMethod("CMPH_HELP")]
        public void CMPH_HELP() {
            // Falls back to a fixed address when none was set. Process.Start then opens the string
            // with the system's default handler.
            if ((string.IsNullOrEmpty(_OnlineHelp))) _OnlineHelp = "http://www.vendor.example/support/case/";
            System.Diagnostics.Process.Start(_OnlineHelp);
        }
        public string _OnlineHelp {get; set;}
        private ParameterPalette _Palette;

    }
}
