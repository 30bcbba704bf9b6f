/*
 * Three render modes; DRAWORGEOM is value zero, the default.
 */
namespace Rennetor.InventorOneWindowAddIn.Common
{
    public enum RenderModeEnum
    {
        DRAWORGEOM,
        MESH,
        POST
    }
}
