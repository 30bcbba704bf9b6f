/*
 * Binds type names read from saved association data to this program's own types by substring match
 * and ignores assemblyName. It is set as the Binder of each BinaryFormatter that reads such data.
 * A saved key-value pair carries its value type inside its own generic type name, so the pair is
 * bound to that value type. This is what lets the loaders read the pair's "key" and "value" fields
 * from the kept SerializationInfo.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;


namespace Rennetor.CadInterface.Associativity
{
    /// <summary>
    /// Formatter Binder to find the assembly when deserializing.
    /// </summary>
    internal class CustomFormatter : SerializationBinder
    {
        /// <summary>
        /// The tests run in order and the first substring that matches wins, so a name that
        /// contains several fragments is bound by the earliest test.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The selections saved in the Inventor file are read with this binder too
            if (typeName.Contains("SelectionEntityObject"))
            {
                return typeof(Rennetor.CadInterface.Selections.SelectionEntityObject);
            }
            if (typeName.Contains("SelectionsDictionary"))
            {
                return typeof(Rennetor.CadInterface.Selections.SelectionsDictionary);
            }
            if (typeName.Contains("DocumentDictionary"))
            {
                return typeof(Rennetor.CadInterface.Selections.DocumentDictionary);
            }
            if (typeName.Contains("GeomContextDataDictionary"))
            {
                return typeof(Rennetor.CadInterface.Associativity.GeomContextDataDictionary);
            }
            if (typeName.Contains("GeomComponentDictionary"))
            {
                return typeof(Rennetor.CadInterface.Associativity.GeomComponentDictionary);
            }
            if (typeName.Contains("GeomBodyDictionary"))
            {
                return typeof(Rennetor.CadInterface.Associativity.GeomBodyDictionary);
            }
            if (typeName.Contains("GeomEntityDictionary"))
            {
                return typeof(Rennetor.CadInterface.Associativity.GeomEntityDictionary);
            }
            // This test must stay after the SelectionEntityObject test, because that name also
            // contains EntityObject and would otherwise bind to the wrong type.
            if (typeName.Contains("EntityObject"))
            {
                return typeof(Rennetor.CadInterface.Associativity.EntityObject);
            }
            if (typeName.Contains("CustomComparer"))
            {
                return typeof(Rennetor.CadInterface.Associativity.CustomComparer);
            }


            // A name that matches none of the nine fragments stops deserialization with this
            // exception.
            throw new SerializationException("Unexpected type in association data: " + typeName);
        }
    }
}
