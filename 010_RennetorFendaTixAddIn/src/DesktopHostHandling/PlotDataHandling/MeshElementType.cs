/*
 * Numbers mesh element kinds from 0 to 7, running from vertexes and edges through 2D faces to 3D
 * cells.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling
{
    public enum MeshElementType
    {
        Vertexes = 0,
        Edges = 1,
        Triangles = 2,
        Quadrilaterals = 3,
        Tetrahedrons = 4,
        Pyramids = 5,
        Prisms = 6,
        Hexahedrals = 7
    }
}
