// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Windows: the host's main window and the
// palette set that holds the add-in's controls, kept in memory. Written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 2,
        ShowAutoHideButton = 4,
        ShowCloseButton = 8,
        NameEditable = 16
    }

    [Flags]
    public enum DockSides
    {
        Left = 0x1000,
        Right = 0x2000,
        Top = 0x4000,
        Bottom = 0x8000
    }

    public enum StateEventIndex { Hide = 0, Show = 1 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        internal PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }

        public StateEventIndex NewState { get; private set; }
    }

    public class Window
    {
        private Point _Location;

        public Point GetLocation() { return _Location; }

        public void SetLocation(Point location) { _Location = location; }
    }

    public class PaletteSet : Window
    {
        private readonly Dictionary<string, Control> _Palettes = new Dictionary<string, Control>();
        private bool _Visible;

        public PaletteSet(string name) : this(name, Guid.Empty) { }

        /// <summary>
        /// The name and tool id are dropped, whereas AutoCAD shows the name as the palette set's
        /// title and uses the id to persist its layout.
        /// </summary>
        public PaletteSet(string name, Guid toolId) { }

        public PaletteSetStyles Style { get; set; }
        public Size MinimumSize { get; set; }
        public bool KeepFocus { get; set; }
        public DockSides DockEnabled { get; set; }
        private Icon _Icon;

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (_Visible == value) return;
                _Visible = value;
                var handler = StateChanged;
                if (handler != null) handler(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        public event EventHandler<PaletteSetStateEventArgs> StateChanged;

        public void SetIcon(Icon icon) { _Icon = icon; }

        public void Add(string name, Control control) { _Palettes[name] = control; }

        public void Show() { Visible = true; }

        /// <summary>Releases the palette set and the controls it holds.</summary>
        public void Dispose()
        {
            foreach (Control palette in _Palettes.Values) palette.Dispose();
            _Palettes.Clear();
        }
    }
}
