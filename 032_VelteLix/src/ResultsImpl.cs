/*
 * Serves as the container for result features: it creates, looks up, duplicates, removes, reorders
 * and lists them. It also reaches the dataset, export, numerical, report and table
 * sub-collections, either whole or by tag. Every member is a thin call to
 * Engine.APIEngine.RunMethod with the method name as a string. Each argument follows a marker, 0
 * for strings and 5 for ints, and the reply is cast to the declared type. The class adds no
 * fields, so each call reflects whatever the engine currently holds.
 */
namespace VelteLix
{
    public class ResultsImpl : ModelEntityImpl, Results, ModelEntity, PrimitiveModelEntity, IListMove
    {
        internal ResultsImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        /// <summary>
        /// Differs from create(tag, type) only in its second pair: marker 5 with an int dimension
        /// instead of marker 0 with a string. For dimension 3 the array is {0, tag, 5, 3}. Both
        /// overloads send the same name "create".
        /// </summary>
        public ResultFeature create(string tag, int dimension)
        {
            ResultsImpl b = this;
            string c = "create";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = tag;
            a[2] = 5;
            a[3] = dimension;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Each parameterless overload returns a whole sub-list; each string overload selects one
        /// member by tag using {0, tag}.
        /// </summary>
        public DatasetFeatureList dataset()
        {
            return (DatasetFeatureList) Engine.APIEngine.RunMethod(this, "dataset", new object[0]);
        }

        public DatasetFeature dataset(string tag)
        {
            ResultsImpl b = this;
            string c = "dataset";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (DatasetFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public ExportFeatureList export()
        {
            return (ExportFeatureList) Engine.APIEngine.RunMethod(this, "export", new object[0]);
        }

        public ExportFeature export(string tag)
        {
            ResultsImpl b = this;
            string c = "export";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (ExportFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public NumericalFeatureList numerical()
        {
            return (NumericalFeatureList) Engine.APIEngine.RunMethod(this, "numerical", new object[0]);
        }

        public NumericalFeature numerical(string tag)
        {
            ResultsImpl b = this;
            string c = "numerical";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (NumericalFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public ReportFeatureList report()
        {
            return (ReportFeatureList) Engine.APIEngine.RunMethod(this, "report", new object[0]);
        }

        public ReportFeature report(string tag)
        {
            ResultsImpl b = this;
            string c = "report";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (ReportFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public TableFeatureList table()
        {
            return (TableFeatureList) Engine.APIEngine.RunMethod(this, "table", new object[0]);
        }

        public TableFeature table(string tag)
        {
            ResultsImpl b = this;
            string c = "table";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (TableFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Sends the tag and ignores any reply, so only an exception from the engine signals a
        /// failed removal.
        /// </summary>
        public void remove(string tag)
        {
            ResultsImpl b = this;
            string c = "remove";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Returns the engine's string reply as is; a non-string reply makes the cast throw.
        /// </summary>
        public string uniquetag(string tag)
        {
            ResultsImpl b = this;
            string c = "uniquetag";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (string) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// The (int) unboxing throws unless the engine returns exactly a boxed int.
        /// </summary>
        public int size()
        {
            return (int) Engine.APIEngine.RunMethod(this, "size", new object[0]);
        }

        public ResultFeature create(string tag, string type)
        {
            ResultsImpl b = this;
            string c = "create";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = tag;
            a[2] = 0;
            a[3] = type;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Puts newTag before tag, as {0, newTag, 0, tag}. Both are strings, so swapped arguments
        /// at a call site compile and reach the engine reversed.
        /// </summary>
        public ResultFeature duplicate(string newTag, string tag)
        {
            ResultsImpl b = this;
            string c = "duplicate";
            object[] a = new object[4];
            a[0] = 0;
            a[1] = newTag;
            a[2] = 0;
            a[3] = tag;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        public string[] tags()
        {
            return (string[]) Engine.APIEngine.RunMethod(this, "tags", new object[0]);
        }

        public ResultFeature get(string tag)
        {
            ResultsImpl b = this;
            string c = "get";
            object[] a = new object[2];
            a[0] = 0;
            a[1] = tag;
            return (ResultFeature) Engine.APIEngine.RunMethod(b, c, a);
        }

        /// <summary>
        /// Sends the int position after marker 5, as {0, tag, 5, newPosition}, and discards the
        /// result.
        /// </summary>
        public void move(string tag, int newPosition)
        {
            ResultsImpl b = this;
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
