/*
 * Holds a spatial element's name, ids and level data for display and selection, and shows itself
 * by Name. Level is the only property with a public setter, so ShallowCopy lets a caller change
 * the level without altering the original.
 */
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.UI
{
	public class SpatialElementItem : ISpatialElementItem
	{
		public string Name { get; private set;}
		public string UniqueId { get; private set; }
		public int ElementId { get; private set; }
		public int Level { get; set; }

		public string LevelName { get; private set; }
		public string LevelUniqueId { get; private set; }

		public SpatialElementItem(string name, string uniqueId, int elementId, int level, string levelName, string levelUniqueId)
		{
			LevelName = levelName;
			ElementId = elementId;
			UniqueId = uniqueId;
			Name = name;
			Level = level;
			LevelUniqueId = levelUniqueId;
		}

		public override string ToString()
		{
			return Name;
		}

		public SpatialElementItem ShallowCopy()
		{
			return (SpatialElementItem)MemberwiseClone();
		}
	}
}
