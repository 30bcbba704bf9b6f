/*
 * Gives a list of report features two operations, create and move. Each packs its arguments into
 * an object array and forwards the call by name to Engine.APIEngine.RunMethod, with this list as
 * the target.
 */
namespace VelteLix
{
    using System.Collections.Generic;

    public class ReportFeatureListImpl : PropFeatureListImpl, ReportFeatureList, PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, System.Collections.IEnumerable, IListMove
    {
        internal ReportFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        /// <summary>
        /// Sends tag and type as strings, each after a 0 marker, as {0, tag, 0, type}. The reply is
        /// cast to ReportFeature, which throws if the engine returns another type.
        /// </summary>
        public ReportFeature create(string tag, string type)
        {
            ReportFeatureListImpl b = this;
            string c = "create";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = tag;
            a[2] = 0;
            a[3] = type;
            return (ReportFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public void move(string tag, int newPosition)
        {
            ReportFeatureListImpl b = this;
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
