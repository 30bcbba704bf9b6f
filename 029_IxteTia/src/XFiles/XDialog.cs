/*
 * Declares the dialog driver's shared state: the grid that widget lookups search, the view tag
 * used by action and menu commands, and the X test environment.
 */
using System;
using System.Windows.Controls;
using Rennetor.Command;
using IxteTia.Bridge;
using IxteTia.Controls;
using IxteTia.FormEditor;

namespace IxteTia.XFiles
{
    public partial class XDialog
    {
        private Grid grid;
        private String viewTag = "";
        private static Action sx;

        /// <summary>
        /// UI test execution environment.
        /// </summary>
        public X X { get; protected set; }

    }
}
