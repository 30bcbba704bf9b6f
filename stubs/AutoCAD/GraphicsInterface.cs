// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.GraphicsInterface: the drawable base of
// database objects. Written from the callers in this repository.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class Drawable : RXObject { }
}
