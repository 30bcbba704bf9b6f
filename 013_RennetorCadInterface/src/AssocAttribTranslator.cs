/*
 * Reads label numbers stored as "localid" values in "RENNETOR" attribute sets on an Inventor
 * document. The factory builds a translator only when the document has at least one such set.
 * GetHighestLabel then scans every set for the largest id. The static GetAttrib reads the id from
 * one entity's attribute sets and returns -1 when the set or value is absent or when reading it
 * throws.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace Rennetor.CadInterface
{
    public class AssocAttribTranslator
    {
        const string labelParameter = "label";
        Inventor._Document _modelDoc2;

        private AssocAttribTranslator(Inventor._Document modelDoc2)
        {
            _modelDoc2 = modelDoc2;
        }

        /// <summary>
        /// Returns null instead of an instance when the document has no RENNETOR attribute sets, so
        /// callers must check for null before using the result.
        /// </summary>
        public static AssocAttribTranslator TryCreateAssocAttribTranslator(Inventor._Document modelDoc2)
        {

            Inventor.AttributeSetsEnumerator atts  = ((Inventor.Document)modelDoc2).AttributeManager.FindAttributeSets("RENNETOR", "*");
            if (atts.Count>0)
            {
                return new AssocAttribTranslator(modelDoc2);
            }
            return null;
        }

        public int GetHighestLabel()
        {
            // Starting at 0 means a document with no localid values, or with only negative ids,
            // yields 0; for example, ids 3, 7 and 5 yield 7.
            int highestLabel = 0;
            Inventor.AttributeSetsEnumerator atts = ((Inventor.Document)_modelDoc2).AttributeManager.FindAttributeSets("RENNETOR", "*");
            foreach (Inventor.AttributeSet att in atts)
            {
                if (att.get_NameIsUsed("localid"))
                {
                    Inventor.Attribute localidatt = att.get_Item("localid");
                    int atid = (int)localidatt.Value;
                    highestLabel = atid > highestLabel ? atid : highestLabel;
                }
            }
            return highestLabel;
        }
        
        public int GetAttribLabel(string persistentId)
        {
            return -1;
        }

        public static int GetAttrib(Inventor.AttributeSets attsets)
        {
            // -1 is the not-found result for every early return below, including when either COM
            // lookup throws.
            int atid = -1;
            Inventor.AttributeSet att;

            try
            {
                //fails if attributeset not present
                if (attsets.get_NameIsUsed("RENNETOR"))
                {
                    //throws COMException if element not present
                    att = attsets.get_Item("RENNETOR");
                }
                else
                {
                    return atid;
                }
            }
            catch (System.Exception)
            {
                return atid;
            }

            try
            {
                //fails if attribute not present
                if (att.get_NameIsUsed("localid"))
                {
                    //throws COMException if element not present
                    Inventor.Attribute localidatt = att.get_Item("localid");
                    atid = (int)localidatt.Value;
                }
                else
                {
                    return atid;
                }
            }
            catch (System.Exception)
            {
                return atid;
            }

            return atid;
        }

    }
}
