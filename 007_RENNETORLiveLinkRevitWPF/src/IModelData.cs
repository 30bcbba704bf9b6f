/*
 * Gives read-only access to model data: categories keyed by integer, element info lists grouped by
 * string, levels and spatial rooms.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public interface IModelData
    {
        Dictionary<int, CategoryInfo> Categories { get; }

        Dictionary<string, List<IElementInfo>> ElementInfos { get; }

        IEnumerable<LevelInfo> Levels { get; }

        List<ISpatialElementItem> Rooms { get; }
    }
}
