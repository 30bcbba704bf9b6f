using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex
{
    /// <summary>
    /// Check box cell of the tree grid's check box columns.
    /// </summary>
    public class TreeDataGridViewCheckBoxCell : DataGridViewCheckBoxCell
    {
    }
}
