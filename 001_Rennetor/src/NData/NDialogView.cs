/*
 * A dialog that carries an NView in its View property.
 */
namespace Rennetor.NData
{
	public class NDialogView : NDialog
	{
		public NView View { get; set; }
	}
}
