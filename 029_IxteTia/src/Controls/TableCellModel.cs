/*
 * Cell models that raise property-change notifications so that bound cells redraw when a server
 * update or a user edit changes them. TableCellModel holds the editable flag, foreground and
 * tooltip. TableCellDataModel adds a string value, and the text and check-box models build on it.
 * ApplyChanges reads the flag bits in an NTableCellUpdate and copies only the parts it marks, with
 * each subclass first calling the base for the shared parts.
 */
using Rennetor.NData;
using IxteTia.Bridge;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace IxteTia.Controls
{

    public abstract class TableCellModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int ColumnIndex { get; set; }
        /// <summary>
        /// Starts with the system control text brush until an update sets a colour.
        /// </summary>
        private Brush foreground = SystemColors.ControlTextBrush;
        private bool isEditable;
        public bool IsEditable
        {
            get { return this.isEditable; }
            set
            {
                if (this.isEditable != value)
                {
                    this.isEditable = value;
                    FirePropertyChanged("IsEditable");
                }
            }
        }

        public Brush Foreground
        {
            get { return this.foreground; }
            set
            {
                this.foreground = value;
                FirePropertyChanged("Foreground");
            }
        }

        protected virtual string GetToolTipFromContent()
        {
            return null;
        }

        private string toolTip;
        /// <summary>
        /// A tooltip set explicitly wins; while it is null, the getter falls back to
        /// GetToolTipFromContent, which subclasses override.
        /// </summary>
        public string ToolTip
        {
            get
            {
                if (this.toolTip == null)
                {
                    return this.GetToolTipFromContent();
                }
                else
                {
                    return toolTip;
                }
            }
            set
            {
                if (this.toolTip != value)
                {
                    this.toolTip = value;
                    FirePropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// True only when a tooltip was set explicitly, not when one comes from the cell's content.
        /// </summary>
        public bool IsUserToolTip
        {
            get { return this.toolTip != null; }
        }

        protected TableModel tableModel;
        public TableCellModel(TableModel tableModel, bool isEditable)
        {
            this.tableModel = tableModel;
            this.IsEditable = isEditable;
        }

        /// <summary>
        /// Type is a bit mask, so one update can change several parts at once; parts whose bit is
        /// clear are left as they are.
        /// </summary>
        public virtual void ApplyChanges(NTableCellUpdate nTableCellUpdate)
        {
            if ((nTableCellUpdate.Type & NTableCellUpdate.EDITABLE) > 0)
            {
                this.IsEditable = nTableCellUpdate.Editable;
            }
            if ((nTableCellUpdate.Type & NTableCellUpdate.FOREGROUND) > 0)
            {
                this.Foreground = this.tableModel.GetColorBrush(nTableCellUpdate.Foreground);
            }
            if ((nTableCellUpdate.Type & NTableCellUpdate.TOOLTIP) > 0)
            {
                this.ToolTip = nTableCellUpdate.ToolTip;
            }
        }

        /// <summary>
        /// Plain cells report DATA; the check-box model overrides this to report BOOLDATA.
        /// </summary>
        public virtual WidgetTableChangeCommand.ChangeType getDataChangeType()
        {
            return WidgetTableChangeCommand.ChangeType.DATA;
        }

        protected void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public abstract class TableCellDataModel : TableCellModel
    {
        private string data;
        public string Data
        {
            get
            {
                return this.data;
            }
            set
            {
                if (this.data != value)
                {
                    // Backspace characters are removed before storing. The comparison uses the raw
                    // value, so setting "a\b" again still raises notifications even though "a" is
                    // already stored.
                    this.data = value != null ? value.Replace("\b", "") : null;
                    FirePropertyChanged("Data");
                    // ToolTip is raised too, because a cell without an explicit tooltip shows its
                    // Data.
                    FirePropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// A null or empty Data falls back to the base, which returns null.
        /// </summary>
        protected override string GetToolTipFromContent()
        {
            if (this.Data != null && this.Data != null && this.Data.Length > 0)
            {
                return this.data;
            }
            return base.GetToolTipFromContent();
        }

        public TableCellDataModel(TableModel tableModel, string data, bool editable) : base(tableModel, editable)
        {
            this.Data = data;
        }

        /// <summary>
        /// The shared parts are applied before the value, and ApplyValue lets subclasses decide how
        /// a value string maps onto their state.
        /// </summary>
        public override void ApplyChanges(NTableCellUpdate nTableCellUpdate)
        {
            base.ApplyChanges(nTableCellUpdate);
            if ((nTableCellUpdate.Type & NTableCellUpdate.VALUE) > 0)
            {
                this.ApplyValue(nTableCellUpdate.Value);
            }
        }

        protected virtual void ApplyValue(string value)
        {
            this.Data = value;
        }
    }
    public class TableCellTextModel : TableCellDataModel
    {
        public TableCellTextModel(TableModel tableModel, string data, bool editable) : base(tableModel, data, editable)
        {
        }
    }

    public class TableCellCheckBoxModel : TableCellDataModel
    {
        private System.Windows.Media.Imaging.BitmapSource checkedIcon;
        public System.Windows.Media.Imaging.BitmapSource CheckedIcon
        {
            get
            {
                return this.checkedIcon;
            }
            set
            {
                this.checkedIcon = value;
                FirePropertyChanged("CheckedIcon");
            }
        }

        private System.Windows.Media.Imaging.BitmapSource uncheckedIcon;
        public System.Windows.Media.Imaging.BitmapSource UncheckedIcon
        {
            get
            {
                return this.uncheckedIcon;
            }
            set
            {
                this.uncheckedIcon = value;
                FirePropertyChanged("UncheckedIcon");
            }
        }

        public TableCellCheckBoxModel(TableModel tableModel, string data, bool editable, string checkedIcon, string uncheckedIcon) : base(tableModel, data, editable)
        {
            // A null icon name leaves the icon null instead of calling WidgetUtil.
            this.CheckedIcon = checkedIcon != null ? WidgetUtil.GetImageSource(checkedIcon) : null;
            this.UncheckedIcon = uncheckedIcon != null ? WidgetUtil.GetImageSource(uncheckedIcon) : null;
        }
        public override WidgetTableChangeCommand.ChangeType getDataChangeType()
        {
            return WidgetTableChangeCommand.ChangeType.BOOLDATA;
        }
    }
}
