/*
 * Gives a list of result features create and move. Each builds a marker-and-value array and
 * forwards it by name to Engine.APIEngine.RunMethod, with this list as the target.
 */
namespace VelteLix
{
    using System.Collections.Generic;

    public class ResultFeatureListImpl : PropFeatureListImpl, ResultFeatureList, PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, System.Collections.IEnumerable, IListMove
    {
        internal ResultFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public ResultFeature create(string tag, string type)
        {
            ResultFeatureListImpl b = this;
            string c = "create";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = tag;
            a[2] = 0;
            a[3] = type;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Sends {0, tag, 5, newPosition}: the string tag after marker 0 and the int position after
        /// marker 5. The engine's reply is discarded.
        /// </summary>
        public void move(string tag, int newPosition)
        {
            ResultFeatureListImpl b = this;
            string c = "move";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = tag;
            a[2] = 5;
            a[3] = newPosition;
            Engine.APIEngine.RunMethod(b, c, a);
        }
    }
}
