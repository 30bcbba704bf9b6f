/*
 * Resolves each type name read from an association map stream to a local type by substring tests
 * and ignores the assembly name, so a file stays readable when the assembly that wrote it differs.
 * Any name that no test matches throws, which limits deserialization to the map's own types and
 * their generic containers.
 */
using System;
using System.Runtime.Serialization;

namespace Rennetor.SolidEdgeAddIn
{
    public class FormatterBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {

            // KeyValuePair tests come first because those names also contain the value type's
            // name, which the plain-class tests below would otherwise match.
            if (typeName.Contains("KeyValuePair") && typeName.Contains("AssocEntity"))
            {
                return typeof(System.Collections.Generic.KeyValuePair<byte[], AssocEntity>);
            }

            if (typeName.Contains("KeyValuePair") && typeName.Contains("AssocOccurrence"))
            {
                return typeof(System.Collections.Generic.KeyValuePair<byte[], AssocOccurrence>);
            }

            if (typeName.Contains("KeyValuePair") && typeName.Contains("AssocBodyMap"))
            {
                return typeof(System.Collections.Generic.KeyValuePair<byte[], AssocBodyMap>);
            }

            if (typeName.Contains("AssocEntity") && !typeName.Contains("Dictionary"))
            {
                return typeof(AssocEntity);
            }

            if (typeName.Contains("AssocOccurrence") && !typeName.Contains("Dictionary"))
            {
                return typeof(AssocOccurrence);
            }

            if (typeName.Contains("AssocBodyMap") && !typeName.Contains("Dictionary"))
            {
                return typeof(AssocBodyMap);
            }

            // These must come before the Dictionary tests, since every PersistentIdDictionary name
            // also contains "Dictionary"; the generic Dictionary tests then catch the inner
            // Dictionary<byte[], T> that each one wraps.
            if (typeName.Contains("PersistentIdDictionary") && typeName.Contains("AssocBodyMap"))
            {
                return typeof(PersistentIdDictionary<AssocBodyMap>);
            }

            if (typeName.Contains("PersistentIdDictionary") && typeName.Contains("AssocEntity"))
            {
                return typeof(PersistentIdDictionary<AssocEntity>);
            }

            if (typeName.Contains("PersistentIdDictionary") && typeName.Contains("AssocOccurrence"))
            {
                return typeof(PersistentIdDictionary<AssocOccurrence>);
            }
            if (typeName.Contains("Dictionary") && typeName.Contains("AssocBodyMap"))
            {
                return typeof(System.Collections.Generic.Dictionary<byte[], AssocBodyMap>);
            }

            if (typeName.Contains("Dictionary") && typeName.Contains("AssocEntity"))
            {
                return typeof(System.Collections.Generic.Dictionary<byte[], AssocEntity>);
            }

            if (typeName.Contains("Dictionary") && typeName.Contains("AssocOccurrence"))
            {
                return typeof(System.Collections.Generic.Dictionary<byte[], AssocOccurrence>);
            }

            if (typeName.Contains("AssocGlobalMap") && !typeName.Contains("Dictionary"))
            {
                return typeof(AssocGlobalMap);
            }


            // The Dictionary stores its comparer, so ByteArrayComparer appears in the stream by
            // name.
            if (typeName.Contains("ArrayComparer"))
            {
                return typeof(ByteArrayComparer);
            }

            throw new SerializationException("Unexpected type in association map file: " + typeName);
        }
    }
}
