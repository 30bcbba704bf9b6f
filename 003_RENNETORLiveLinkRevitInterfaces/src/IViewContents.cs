/*
 * Lists a view's rooms, visible elements, levels and visible categories, typed like the matching
 * selections in the configuration settings.
 */
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IViewContents
    {
        List<string> Rooms { get; }

        List<string> VisibleElements { get; }

        List<int> Levels { get; }

        List<int> CategoryIdsVisible { get; }
    }
}
