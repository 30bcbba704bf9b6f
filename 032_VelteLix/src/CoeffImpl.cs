/*
 * Reads and writes a coefficient's field and intRule lists and manages its features. Every method
 * is a single engine call whose arguments are each paired with a serializer tag.
 */
using System;
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class CoeffImpl : ModelEntityImpl, Coeff
    {
        internal CoeffImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        /// <summary>
        /// Sends the whole array tagged STRINGARRAY; the single-entry overload below sends an INT
        /// position and then a STRING instead.
        /// </summary>
        public Coeff field(String[] fields)
        {
            return (Coeff)APIEngine.RunMethod(this, "field", PrimitiveDataTypeSerializer.STRINGARRAY, fields);
        }

        public new Coeff field(int pos, String field)
        {
            return (Coeff)APIEngine.RunMethod(this, "field", PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.STRING, field);
        }

        /// <summary>
        /// This overload reads rather than sets: it sends no tagged arguments, which is how its
        /// request differs from the setters of the same name.
        /// </summary>
        public String[] field()
        {
            return (String[])APIEngine.RunMethod(this, "field");
        }

        public CoeffFeatureList feature()
        {
            return (CoeffFeatureList)APIEngine.RunMethod(this, "feature");
        }

        public Coeff intRule(String[] irlist)
        {
            return (Coeff)APIEngine.RunMethod(this, "intRule", PrimitiveDataTypeSerializer.STRINGARRAY, irlist);
        }

        /// <summary>
        /// The position goes first, tagged INT, and then the rule string, matching the call order
        /// of field(int, String).
        /// </summary>
        public Coeff intRule(int pos, String irule)
        {
            return (Coeff)APIEngine.RunMethod(this, "intRule", PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.STRING, irule);
        }

        public String[] intRule()
        {
            return (String[])APIEngine.RunMethod(this, "intRule");
        }

        public CoeffFeature feature(String tag)
        {
            return (CoeffFeature)APIEngine.RunMethod(this, "feature", PrimitiveDataTypeSerializer.STRING, tag);
        }

        public new CoeffFeature create(String tag)
        {
            return (CoeffFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag);
        }
    }
}
