/*
 * Internal enum of two schema kinds; LinkedModels is zero.
 */
namespace Rennetor.InventorOneWindowAddIn.FileHandling
{
    internal enum SchemaType
    {
        LinkedModels,
        MphSaveData
    }
}
