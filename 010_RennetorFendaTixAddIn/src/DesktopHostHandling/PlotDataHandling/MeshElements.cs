using System.Collections.Generic;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling
{
    public class MeshElements
    {
        /// <summary>
        /// Mesh elements index in mesh point.
        /// </summary>
        public List<int> Points
        {
            get;
            set;
        }

        /// <summary>
        /// Entity ids per each mesh point or element
        /// </summary>
        public List<int> EntityId
        {
            get;
            set;
        }

        public MeshElementType ElementType
        {
            get;
            set;
        }
    }
}
