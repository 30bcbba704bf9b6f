/*
 * Immutable record of one model element: its name, unique id, type name, category and the two
 * rooms it links, all fixed by a constructor because every setter is private.
 */
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class ElementInfo : IElementInfo
    {
        public string Name { get; private set; }
        public string UniqueId { get; private set; }
        public string ElementTypeName { get; private set; }

        public string FromRoom { get; private set; }

        public string ToRoom { get; private set; }

        private string categoryName = "All";

        public string CategoryName
        {
            get { return categoryName; }
            private set { categoryName = value; }
        }

        /// <summary>
        /// -1 stays as the id when the five-argument constructor is used, since only the
        /// seven-argument one assigns CategoryId.
        /// </summary>
        private int categoryId = -1;

        public int CategoryId
        {
            get { return categoryId; }
            private set { categoryId = value; }
        }

        /// <summary>
        /// Sets every property from its arguments exactly as given, with no null or range checks.
        /// </summary>
        public ElementInfo(string name, string elementTypeName, string uniqueId, int categoryId, string categoryName, string toRoom, string fromRoom)
        {
            CategoryName = categoryName;
            CategoryId = categoryId;
            UniqueId = uniqueId;
            Name = name;
            ElementTypeName = elementTypeName;
            ToRoom = toRoom;
            FromRoom = fromRoom;
        }

        public ElementInfo(string name, string elementTypeName, string uniqueId, string toRoom, string fromRoom)
        {
            Name = name;
            UniqueId = uniqueId;
            ElementTypeName = elementTypeName;
            ToRoom = toRoom;
            FromRoom = fromRoom;
        }

    }
}
