/*
 * Exposes the geom entries of save-point data, as a whole list or one entry by tag. Both overloads
 * forward to Engine.APIEngine.RunMethod under the name "geom".
 */
namespace VelteLix
{
    public class SavePointDataImpl : ModelEntityImpl, SavePointData, ModelEntity, PrimitiveModelEntity
    {
        internal SavePointDataImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public SavePointGeomList geom()
        {
            return (SavePointGeomList) Engine.APIEngine.RunMethod(this, "geom", new object[0]);
        }

        /// <summary>
        /// Sends {0, tag} and casts the reply to SavePointGeom.
        /// </summary>
        public SavePointGeom geom(string tag)
        {
            SavePointDataImpl b = this;
            string c = "geom";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (SavePointGeom) Engine.APIEngine.RunMethod(b, c, a);
        }
    }
}
