/*
 * An image cell whose icon is set at construction and replaced when an update carries a value.
 */
using Rennetor.NData;
using System.Windows.Media.Imaging;

namespace IxteTia.Controls
{
    public class TableCellImageModel : TableCellModel
    {
        private BitmapSource icon;
        public BitmapSource Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
                FirePropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Image cells always start editable.
        /// </summary>
        public TableCellImageModel(TableModel tableModel, BitmapSource icon) : base(tableModel, true)
        {
            this.Icon = icon;
        }

        public override void ApplyChanges(NTableCellUpdate nTableCellUpdate)
        {
            base.ApplyChanges(nTableCellUpdate);
            if ((nTableCellUpdate.Type & NTableCellUpdate.VALUE) > 0)
            {
                // A null value clears the icon; any other value is turned into an image through
                // WidgetUtil.GetImageSource.
                if (nTableCellUpdate.Value == null)
                {
                    this.Icon = null;
                }
                else
                {
                    this.Icon = WidgetUtil.GetImageSource(nTableCellUpdate.Value);
                }
            }
        }
    }
}
