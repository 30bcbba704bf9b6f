/*
 * Wraps one result feature so that every member forwards to Engine.APIEngine.RunMethod, naming the
 * remote method by string and casting the reply to the declared return type. Members without
 * arguments pass an empty array. The others build an array in which each argument follows a
 * marker: 0 before strings and 5 before ints. The class adds no fields, so every answer comes
 * fresh from the engine. The renderIndex and groupIndex pairs are sent unchanged, and nothing here
 * checks them against getRenderGroups or getGroups.
 */
namespace VelteLix
{
    public class ResultFeatureImpl : ResultBaseFeatureImpl, ResultFeature, ResultBaseFeature, ViewBase, ViewFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer
    {
        /// <summary>
        /// Internal, so only code in this assembly creates these wrappers. Both ids go to the base
        /// unchanged.
        /// </summary>
        internal ResultFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        /// <summary>
        /// Passes no arguments and discards whatever RunMethod returns.
        /// </summary>
        public void run()
        {
            Engine.APIEngine.RunMethod(this, "run", new object[0]);
        }

        public ResultFeatureList feature()
        {
            return (ResultFeatureList) Engine.APIEngine.RunMethod(this, "feature", new object[0]);
        }

        /// <summary>
        /// Shares the remote name "feature" with the overload above; the engine tells them apart
        /// only by the argument array, here {0, tag}.
        /// </summary>
        public ResultFeature feature(string tag)
        {
            ResultFeatureImpl b = this;
            string c = "feature";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public ResultFeature getPlotGroup()
        {
            return (ResultFeature) Engine.APIEngine.RunMethod(this, "getPlotGroup", new object[0]);
        }

        /// <summary>
        /// The (bool) unboxing throws if RunMethod returns null or a non-bool, so a missing reply
        /// surfaces as an exception, not as false.
        /// </summary>
        public bool isPlotGroup()
        {
            return (bool) Engine.APIEngine.RunMethod(this, "isPlotGroup", new object[0]);
        }

        public LocalSelection selection(string name)
        {
            ResultFeatureImpl b = this;
            string c = "selection";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = name;
            return (LocalSelection) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Both indices are ints, so each gets marker 5. For renderIndex 2 and groupIndex 0 the
        /// array is {5, 2, 5, 0}. No range check happens on this side.
        /// </summary>
        public int[] getVertexElements(int renderIndex, int groupIndex)
        {
            ResultFeatureImpl b = this;
            string c = "getVertexElements";
            object[] a = new object[4];
            a[0] = 5;
            a[1] = renderIndex;
            a[2] = 5;
            a[3] = groupIndex;
            return (int[]) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Uses the same four-slot index layout as getVertexElements; only the remote name and the
        /// jagged float[][] cast differ.
        /// </summary>
        public float[][] getVertices(int renderIndex, int groupIndex)
        {
            ResultFeatureImpl b = this;
            string c = "getVertices";
            object[] a = new object[4];
            a[0] = 5;
            a[1] = renderIndex;
            a[2] = 5;
            a[3] = groupIndex;
            return (float[][]) Engine.APIEngine.RunMethod(b, c, a);
        }

        public int[][] getBoundaryElements(int renderIndex, int groupIndex)
        {
            ResultFeatureImpl b = this;
            string c = "getBoundaryElements";
            object[] a = new object[4];
            a[0] = 5;
            a[1] = renderIndex;
            a[2] = 5;
            a[3] = groupIndex;
            return (int[][]) Engine.APIEngine.RunMethod(b, c, a);
        }

        public int[][] getElements(int renderIndex, int groupIndex)
        {
            ResultFeatureImpl b = this;
            string c = "getElements";
            object[] a = new object[4];
            a[0] = 5;
            a[1] = renderIndex;
            a[2] = 5;
            a[3] = groupIndex;
            return (int[][]) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Uses six slots: the two int indices with marker 5, then dataType with marker 0. For
        /// example, renderIndex 1, groupIndex 3 gives {5, 1, 5, 3, 0, dataType}.
        /// </summary>
        public float[] getData(int renderIndex, int groupIndex, string dataType)
        {
            ResultFeatureImpl b = this;
            string c = "getData";
            object[] a = new object[6];
            a[0] = 5;
            a[1] = renderIndex;
            a[2] = 5;
            a[3] = groupIndex;
            a[4] = 0;
            a[5] = dataType;
            return (float[]) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Uses the same argument layout as getData; only the remote method name differs.
        /// </summary>
        public float[] getDataMinMax(int renderIndex, int groupIndex, string dataType)
        {
            ResultFeatureImpl b = this;
            string c = "getDataMinMax";
            object[] a = new object[6];
            a[0] = 5;
            a[1] = renderIndex;
            a[2] = 5;
            a[3] = groupIndex;
            a[4] = 0;
            a[5] = dataType;
            return (float[]) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Takes only the render index, so the array is {5, renderIndex}.
        /// </summary>
        public string[] getDataTypes(int renderIndex)
        {
            ResultFeatureImpl b = this;
            string c = "getDataTypes";
            object[] a = new object[2];
            a[0] = 5;
            a[1] = renderIndex;
            return (string[]) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// The (int) unboxing needs an exactly boxed int from the engine; a null or a boxed long
        /// would throw.
        /// </summary>
        public int getRenderGroups()
        {
            return (int) Engine.APIEngine.RunMethod(this, "getRenderGroups", new object[0]);
        }

        public int getGroups(int renderIndex)
        {
            ResultFeatureImpl b = this;
            string c = "getGroups";
            object[] a = new object[2];
            a[0] = 5;
            a[1] = renderIndex;
            return (int) Engine.APIEngine.RunMethod(b, c, a);
        }

        public int getSDim()
        {
            return (int) Engine.APIEngine.RunMethod(this, "getSDim", new object[0]);
        }

        /// <summary>
        /// Uses the same two-string layout as the list classes' create, but the target is this
        /// feature itself rather than a list.
        /// </summary>
        public ResultFeature create(string tag, string type)
        {
            ResultFeatureImpl b = this;
            string c = "create";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = tag;
            a[2] = 0;
            a[3] = type;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public HideDrawList hideObjects()
        {
            return (HideDrawList) Engine.APIEngine.RunMethod(this, "hideObjects", new object[0]);
        }

        /// <summary>
        /// The tag overload sends {0, tag} under the same name as the parameterless call and casts
        /// the reply to a single HideDraw instead of the list.
        /// </summary>
        public HideDraw hideObjects(string tag)
        {
            ResultFeatureImpl b = this;
            string c = "hideObjects";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (HideDraw) Engine.APIEngine.RunMethod(b, c, a);
        }

        public HideGeomList hideEntities()
        {
            return (HideGeomList) Engine.APIEngine.RunMethod(this, "hideEntities", new object[0]);
        }

        public HideGeom hideEntities(string tag)
        {
            ResultFeatureImpl b = this;
            string c = "hideEntities";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (HideGeom) Engine.APIEngine.RunMethod(b, c, a);
        }

        public ViewFeature axis()
        {
            return (ViewFeature) Engine.APIEngine.RunMethod(this, "axis", new object[0]);
        }

        public ViewFeature camera()
        {
            return (ViewFeature) Engine.APIEngine.RunMethod(this, "camera", new object[0]);
        }

        public ViewFeatureList light()
        {
            return (ViewFeatureList) Engine.APIEngine.RunMethod(this, "light", new object[0]);
        }

        /// <summary>
        /// Like hideObjects(tag), this selects one entry by tag, while light() returns the whole
        /// list.
        /// </summary>
        public ViewFeature light(string tag)
        {
            ResultFeatureImpl b = this;
            string c = "light";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (ViewFeature) Engine.APIEngine.RunMethod(b, c, a);
        }
    }
}
