/*
 * Gives a save-point geom access to its selection and view collections, each whole or by tag. All
 * four calls go through Engine.APIEngine.RunMethod, where the string overloads send {0, tag}.
 */
namespace VelteLix
{
    public class SavePointGeomImpl : ModelEntityImpl, SavePointGeom, ModelEntity, PrimitiveModelEntity
    {
        internal SavePointGeomImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public SavePointSelectionList selection()
        {
            return (SavePointSelectionList) Engine.APIEngine.RunMethod(this, "selection", new object[0]);
        }

        /// <summary>
        /// Shares the remote name "selection" with the overload above; the one-string array selects
        /// a single SavePointSelection.
        /// </summary>
        public SavePointSelection selection(string tag)
        {
            SavePointGeomImpl b = this;
            string c = "selection";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (SavePointSelection) Engine.APIEngine.RunMethod(b, c, a);
        }

        public SavePointViewList view()
        {
            return (SavePointViewList) Engine.APIEngine.RunMethod(this, "view", new object[0]);
        }

        /// <summary>
        /// Mirrors selection(tag): it sends {0, tag} under "view" and casts the reply to
        /// SavePointView.
        /// </summary>
        public SavePointView view(string tag)
        {
            SavePointGeomImpl b = this;
            string c = "view";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (SavePointView) Engine.APIEngine.RunMethod(b, c, a);
        }
    }
}
