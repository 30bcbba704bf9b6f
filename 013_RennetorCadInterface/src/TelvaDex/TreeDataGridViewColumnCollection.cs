/*
 * Replaces the grid's column collection so that each added column gets a cell template that fits
 * the tree. The first column gets tree cells, and later columns get base cells or checkbox cells.
 */
using System.Windows.Forms;
using System.Linq;

namespace Rennetor.CadInterface.TelvaDex {
	public class TreeDataGridViewColumnCollection : DataGridViewColumnCollection {
		public TreeDataGridViewColumnCollection(DataGridView dataGridView) : base(dataGridView) {
		}


		public TreeDataGridViewColumnCollection(DataGridView dataGridView, DataGridViewColumnCollection dataGridViewColumnCollection) : base(dataGridView) {
		}


		/// <summary>
		/// Count == 0 identifies the first column, which becomes the tree column. Later checkbox
		/// columns get TreeDataGridViewCheckBoxCell, and all other columns get
		/// TreeDataGridViewCellBase.
		/// </summary>
		public override int Add(DataGridViewColumn dataGridViewColumn) {
			if (Count == 0)
				dataGridViewColumn.CellTemplate = new TreeDataGridViewCell(null);
			else {
				if ((dataGridViewColumn as DataGridViewCheckBoxColumn) == null) {
					dataGridViewColumn.CellTemplate = new TreeDataGridViewCellBase();
				}
				else {
					dataGridViewColumn.CellTemplate = new TreeDataGridViewCheckBoxCell();
				}
			}

			return base.Add(dataGridViewColumn);
		}


		public override int Add(string columnName, string headerText) {
			// The first column is built by hand with a tree cell template; later columns use the
			// base behavior.
			if (Count == 0)
				return (base.Add(new DataGridViewColumn() {
					Name = columnName,
					HeaderText = headerText,
					CellTemplate = new TreeDataGridViewCell()
				}));
			else
				return base.Add(columnName, headerText);
		}


		/// <summary>
		/// A null or empty array does nothing. Otherwise the columns go one by one through Add, so
		/// the first of them becomes the tree column if the collection is empty.
		/// </summary>
		public override void AddRange(params DataGridViewColumn[] DataGridViewColumns) {
			if (DataGridViewColumns == null)
				return;
			if (DataGridViewColumns.Count() == 0)
				return;

			foreach (var c in DataGridViewColumns)
				Add(c);
		}
	}
}
