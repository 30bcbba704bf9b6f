using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace LiveLinkForRevitUtils.AssocHandling
    {
    /// <summary>
    /// EnergyOpeningAssocInfo is the class that stores the associativity data for an EnergyAnalysisOpening face.
    /// </summary>
    public class EnergyOpeningAssocInfo : EnergyDetailAssocInfoBase
        {
        /// <summary>
        /// The EnergyAnalysisOpening Id.
        /// </summary>
        public string OpeningId { get; set; }

        /// <summary>
        /// The EnergyAnalysisOpening MappingId.
        /// </summary>
        public string MappingId { get; set; }

        /// <summary>
        /// The EnergyAnalysisOpening type.
        /// </summary>
        public EnergyAnalysisOpeningType OpeningType { get; set; }

        /// <summary>
        /// The originating element description.  Used when creating a RENNETOR selection.
        /// </summary>
        public string OriginatingElementDescription { get; set; }

        /// <summary>
        /// The EnergyAnalysisOpening CADObjectUniqueId.
        /// </summary>
        public string CADObjectUniqueId { get; set; }

        /// <summary>
        /// The EnergyAnalysisSpace name.  Used when creating a RENNETOR selection.
        /// </summary>
        public string EnergyAnalysisSpaceName { get; set; }
        
        /// <summary>
        /// The EnergyAnalysisSpace CADObjectUniqueId.
        /// </summary>
        public string SpatialElmentUniqueId { get; set; }

        /// <summary>
        /// The Selection name composed from OriginatingElementName and OriginatingElementDescription.
        /// </summary>
        public string SelectionName { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public EnergyOpeningAssocInfo( Element openingElement, EnergyAnalysisSpace energyAnalysisSpace, EnergyAnalysisOpening energyAnalysisOpening )
            : base(openingElement, energyAnalysisOpening.Name)
            {
            this.OpeningType = energyAnalysisOpening.OpeningType;
            this.OriginatingElementDescription = energyAnalysisOpening.OriginatingElementDescription;
            this.OpeningId = energyAnalysisOpening.Id;
            this.MappingId = CreateMappingId( energyAnalysisSpace, energyAnalysisOpening );
            this.CADObjectUniqueId = energyAnalysisOpening.CADObjectUniqueId;
            this.EnergyAnalysisSpaceName = energyAnalysisSpace.Name;
            this.SpatialElmentUniqueId = energyAnalysisSpace.CADObjectUniqueId;

            //-- Create the SelectionName..
            string openingType = this.OpeningType.ToString();
            if (energyAnalysisOpening.OpeningType == EnergyAnalysisOpeningType.Opening)
                {
                openingType = "Opening";
                }
            if (this.OriginatingElementDescription != null && this.OriginatingElementDescription.Length > 0)
                {
                this.SelectionName =
                    string.Format( "Surface:{0}: {1}",
                    openingType, this.OriginatingElementDescription.Remove( this.OriginatingElementDescription.LastIndexOf( "[" ) ) ).Replace(" ","");
                }
            else
                {
                this.SelectionName = string.Format( "Surface:{0}", openingType ).Replace( " ", "" );
                }
            }

        /// <summary>
        /// Create mapping ID.  This should match the mapping ID created by another instance of EnergyOpeningAssocInfo 
        /// constructed for this opening.
        /// </summary>
        /// <param name="energyAnalysisSpace"></param>
        /// <param name="energyAnalysisOpening"></param>
        /// <returns></returns>
        public static string CreateMappingId(EnergyAnalysisSpace energyAnalysisSpace, EnergyAnalysisOpening energyAnalysisOpening)
            {
            return energyAnalysisSpace.CADObjectUniqueId + energyAnalysisOpening.Id;
            }

        /// <summary>
        /// Update the Rennetor labels.
        /// </summary>
        public void UpdateOldLabels( XDocument xmlAssocInformation )
            {
            //-- Null check...
            if (xmlAssocInformation == null
                || this.BodyAssocInfos == null
                || this.BodyAssocInfos.Count() == 0)
                {
                return;
                }
            
            IEnumerable<XElement> energyOpeningAssocInfos = xmlAssocInformation.Descendants("EnergyOpeningAssocInfo");
            if (energyOpeningAssocInfos.Count() > 0)
                {
                IEnumerable<XElement> xmlEnergyOpeningAssocInfoElements =
                    energyOpeningAssocInfos.Where(e => e.Descendants( "MappingId" ).FirstOrDefault().Value == this.MappingId);
                if (xmlEnergyOpeningAssocInfoElements.Count() > 0)
                    {
                    //-- Get the xml faces that correspond to this energyOpening
                    List<XElement> xmlEnergyOpeningFaces = xmlEnergyOpeningAssocInfoElements.Descendants( "Face" ).ToList();
                                                                
                    List<FaceAssocInfo> faceAssocInfos = this.BodyAssocInfos[0].FaceAssocInfos;
                    for (int i = 0; i < faceAssocInfos.Count && i < xmlEnergyOpeningFaces.Count; i++)
                        {
                        faceAssocInfos[i].OldRennetorLabe = int.Parse( xmlEnergyOpeningFaces[i].Element("RennetorLabel").Value );
                        }                    
                    }
                }
            }

        /// <summary>
        /// Add associativity based on face mappings provided by Revit. 
        /// </summary>
        /// <param name="assocOutputInfo"></param>
        public void AddAssocMapping(AssocOutputInfo assocOutputInfo)
            {
            this.AddFaceAssocMapping(assocOutputInfo.AssociativityMapping);
            }

        /// <summary>
        /// Get XML representation of an EnergyOpeningAssocInfo.  
        /// Contains necessary information to recreate RENNETOR geometry/associativity using Revit geometry.
        /// </summary>
        /// <returns></returns>
        public XElement ToXml()
            {
            //-- The EnergyOpeningAssocInfo element..
            XElement instanceInfo = new XElement( "EnergyOpeningAssocInfo",
                new XElement( "OpeningId", this.OpeningId ),
                new XElement( "MappingId", this.MappingId ),
                new XElement( "OpeningType", this.OpeningType ),
                new XElement( "EnergySpaceName", this.EnergyAnalysisSpaceName ),
                new XElement( "SpatialElementUniqueId", this.SpatialElmentUniqueId ),
                new XElement( "OriginatingElementDescription", this.OriginatingElementDescription ),
                new XElement( "OriginatingElementUniqueId", this.CADObjectUniqueId )
                );
            
            XElement xml = base.ToXml();

            instanceInfo.Add( xml );

            return instanceInfo;
            }
        }
    }
