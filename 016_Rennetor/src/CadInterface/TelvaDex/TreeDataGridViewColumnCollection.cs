/*
 * Assigns cell templates by column position as columns are added: the first column gets a
 * TreeDataGridViewCell, later check-box columns get a TreeDataGridViewCheckBoxCell, and every
 * other later column gets a TreeDataGridViewCellBase. AddRange sends each column through the
 * overridden Add, so position is judged by Count at the moment of each call.
 */
using System.Linq;
using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex
{
    public class TreeDataGridViewColumnCollection : DataGridViewColumnCollection
    {
        public TreeDataGridViewColumnCollection(DataGridView dataGridView)
            : base(dataGridView)
        {
        }

        public TreeDataGridViewColumnCollection(DataGridView dataGridView,
                                              DataGridViewColumnCollection dataGridViewColumnCollection)
            : base(dataGridView)
        {

        }

        /// <summary>
        /// Any template the caller already set is replaced, and Count is read before base.Add, so
        /// an empty collection marks this column as the first one.
        /// </summary>
        public override int Add(DataGridViewColumn dataGridViewColumn)
        {
            if (Count == 0)
            {
                dataGridViewColumn.CellTemplate = new TreeDataGridViewCell((string)null);
            }
            else
            {
                DataGridViewCheckBoxColumn checkBoxColumn = dataGridViewColumn as DataGridViewCheckBoxColumn;

                if (checkBoxColumn == null)
                {
                    dataGridViewColumn.CellTemplate = new TreeDataGridViewCellBase();
                }
                else
                {
                    dataGridViewColumn.CellTemplate = new TreeDataGridViewCheckBoxCell();
                }
            }

            return base.Add(dataGridViewColumn);
        }

        /// <summary>
        /// Only the first column is built here; later names go to the base overload unchanged.
        /// </summary>
        public override int Add(string columnName, string headerText)
        {
            if (Count == 0)
            {
                DataGridViewColumn dataGridViewColumn = new DataGridViewColumn
                                                           {
                                                               CellTemplate = new TreeDataGridViewCell(),
                                                               Name = columnName,
                                                               HeaderText = headerText
                                                           };

                // Calls base.Add directly, so the override above never replaces this template.
                return base.Add(dataGridViewColumn);
            }

            return base.Add(columnName, headerText);
        }

        public override void AddRange(params DataGridViewColumn[] DataGridViewColumns)
        {
            // A null or empty array adds nothing and raises no error.
            if (DataGridViewColumns == null)
            {
                return;
            }

            if (DataGridViewColumns.Count() == 0)
            {
                return;
            }

            // Columns are added in array order, so the array's first element only becomes the tree
            // column when the collection was empty.
            foreach (DataGridViewColumn dataGridViewColumn in DataGridViewColumns)
            {
                Add(dataGridViewColumn);
            }
        }
    }
}
