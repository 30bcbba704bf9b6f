/*
 * Saves and loads an AssocGlobalMap to a file with BinaryFormatter. Loading goes through
 * FormatterBinder, which maps each serialized type name to the local map types by substring. It
 * returns a new empty map when the file is missing or empty, or when deserialization throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Rennetor.CadInterface;

namespace Rennetor.CadInterface
{
    public static class AssocHelper
    {

        public static void StoreAssocMap(string filename, AssocGlobalMap assocGlobalMap)
        {
            if (!File.Exists(filename))
            {
                File.Delete(filename);
            }

            // FileMode.Create truncates any existing file, so the new map replaces the earlier
            // contents.
            FileStream ostream = new FileStream(filename, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(ostream, assocGlobalMap);

            ostream.Close();
        }

        public static Rennetor.CadInterface.AssocGlobalMap GetAssocMap(string filename)
        {
            FileInfo fileinfo = new FileInfo(filename);
            
            // A zero-length file is handled like a missing one and gives a fresh map whose
            // nextBodyLabel is 0.
            if (fileinfo.Exists == false || fileinfo.Length < 1)
            {
                //file does not have enough content to be serialized
                return new AssocGlobalMap();
            }

            FileStream istream = File.OpenRead(filename);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new FormatterBinder();
            // The map is created before the try so that a failed Deserialize, which is caught and
            // ignored below, still returns an empty map; finally closes the stream on both paths.
            Rennetor.CadInterface.AssocGlobalMap retMap = new AssocGlobalMap();
            try
            {
                retMap =
                    (Rennetor.CadInterface.AssocGlobalMap)formatter.Deserialize(istream);
            }
            catch (System.Exception)
            {

            }
            finally
            {
                istream.Close();
            }
            return retMap;
        }

    }

    public class FormatterBinder : SerializationBinder
    {
        /// <summary>
        /// The order of the tests matters. Element types are tested first with a "List" exclusion,
        /// then PersistentIdList generics before plain List ones, because a PersistentIdList name
        /// also contains "List". For example, a name containing "PersistentIdList" and
        /// "AssocEntity" fails the first four tests and matches the fifth. Any name containing
        /// "Byte" maps to byte[]. Anything else throws SerializationException, which GetAssocMap
        /// catches.
        /// </summary>
        public override Type BindToType(string assemblyName,
         string typeName)
        {
            //assembly? we don't need to worry about this, as we're just using RENNETOR assemblies
            if (typeName.Contains("AssocGlobalMap") && !typeName.Contains("List"))
            {
                return typeof(Rennetor.CadInterface.AssocGlobalMap);
            }
            else if (typeName.Contains("AssocBodyLabel") && !typeName.Contains("List"))
            {
                return typeof(Rennetor.CadInterface.AssocBodyLabel);
            }
            else if (typeName.Contains("AssocEntity") && !typeName.Contains("List"))
            {
                return typeof(Rennetor.CadInterface.AssocEntity);
            }
            else if (typeName.Contains("PersistentIdList") && typeName.Contains("AssocBodyLabel"))
            {
                return typeof(Rennetor.CadInterface.PersistentIdList<AssocBodyLabel>);
            }
            else if (typeName.Contains("PersistentIdList") && typeName.Contains("AssocEntity"))
            {
                return typeof(Rennetor.CadInterface.PersistentIdList<AssocEntity>);
            }
            else if (typeName.Contains("List") && typeName.Contains("AssocBodyLabel"))
            {
                return typeof(System.Collections.Generic.List<AssocBodyLabel>);
            }
            else if (typeName.Contains("List") && typeName.Contains("AssocEntity"))
            {
                return typeof(System.Collections.Generic.List<AssocEntity>);
            }
            else if (typeName.Contains("Byte"))
            {
                return typeof(byte[]);
            }
            throw new SerializationException("Unexpected type in association map: " + typeName);
        } 
    }
}
