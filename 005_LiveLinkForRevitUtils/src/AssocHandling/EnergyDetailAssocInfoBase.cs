using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace LiveLinkForRevitUtils.AssocHandling
    {
    /// <summary>
    /// EnergyDetailAssocInfoBase is the base class that stores the associativity data for an EnergyAnalysisDetailModel face.
    /// </summary>
    public class EnergyDetailAssocInfoBase : ElementAssocInfo
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element">The EnergyAnalysisDetailModel.</param>
        public EnergyDetailAssocInfoBase(Element element, string name)
            : base(element, name)
            {
            }        
        }
    }
