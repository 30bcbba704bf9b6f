/*
 * Enums for entity kinds, operation contexts and render modes.
 */
namespace Rennetor.InventorOneWindowAddIn {
    public enum EntityType { Point, Edge, Face, Domain }
}

namespace Rennetor.InventorOneWindowAddIn.Common {
    /// <summary>
    /// NonSpecific is zero, so an unset value means NonSpecific.
    /// </summary>
    public enum ModelOperationContext { NonSpecific = 0, Meshing = 1, PostProcessing = 2, Study = 3 };

    public enum RenderModeEnum { DRAWORGEOM, MESH, POST };

}
