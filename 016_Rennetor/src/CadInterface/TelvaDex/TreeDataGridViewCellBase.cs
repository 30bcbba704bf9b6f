using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex
{
    /// <summary>
    /// Text cell of the tree grid's columns after the first (the first column holds the tree cell).
    /// </summary>
    public class TreeDataGridViewCellBase : DataGridViewTextBoxCell
    {
    }
}
