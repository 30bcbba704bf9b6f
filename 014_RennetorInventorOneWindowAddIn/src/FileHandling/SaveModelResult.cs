/*
 * Internal three-way save outcome: Ok, Cancel or Error.
 */
namespace Rennetor.InventorOneWindowAddIn.FileHandling
{
    internal enum SaveModelResult
    {
        Ok,
        Cancel,
        Error
    }
}
