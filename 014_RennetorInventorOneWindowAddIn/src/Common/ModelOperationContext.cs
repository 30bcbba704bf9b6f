/*
 * Four operation contexts; NonSpecific is value zero, the default.
 */
namespace Rennetor.InventorOneWindowAddIn.Common
{
    public enum ModelOperationContext
    {
        NonSpecific,
        Meshing,
        PostProcessing,
        Study
    }
}
