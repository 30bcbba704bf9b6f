/*
 * MEF contract that looks up a resource string by its id.
 */
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(IResource))]
    public interface IResource
    {
        string GetResourceString(string id);
    }
}
