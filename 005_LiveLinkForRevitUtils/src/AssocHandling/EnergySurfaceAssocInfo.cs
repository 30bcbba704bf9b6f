using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace LiveLinkForRevitUtils.AssocHandling
    {
    /// <summary>
    /// EnergySurfaceAssocInfo is the class that stores the associativity data for an EnergyAnalysisSurface face.
    /// </summary>
    public class EnergySurfaceAssocInfo : EnergyDetailAssocInfoBase
        {
        /// <summary>
        /// The EnergyAnalysisSurface surface type.
        /// </summary>
        public EnergyAnalysisSurfaceType SurfaceType { get; private set; }

        /// <summary>
        /// The EnergyAnalysisSurface Id.
        /// </summary>
        public string EnergySurfaceId { get; set; }

        /// <summary>
        /// The EnergyAnalysisSurface MappingId.
        /// </summary>
        public string MappingId { get; set; }

        /// <summary>
        /// The originating element description.  Used when creating a RENNETOR selection.
        /// </summary>
        public string OriginatingElementDescription { get; set; }

        /// <summary>
        /// The EnergyAnalysisSurface CADObjectUniqueId.
        /// </summary>
        public string CADObjectUniqueId { get; set; }

        /// <summary>
        /// The EnergyAnalysisSpace name.  Used when creating a RENNETOR selection.
        /// </summary>
        public string EnergyAnalysisSpaceName { get; set; }

        /// <summary>
        /// The EnergyAnalysisSpace CADObjectUniqueId (parent of the surface).
        /// </summary>
        public string SpatialElmentUniqueId { get; set; }

        /// <summary>
        /// The Selection name composed from OriginatingElementName and OriginatingElementDescription.
        /// </summary>
        public string SelectionName { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="energyAnalysisSurface">The energy analysis surface.</param>
        public EnergySurfaceAssocInfo(Element form, EnergyAnalysisSurface energyAnalysisSurface)
            : base(form, energyAnalysisSurface.Name)
            {
            this.SurfaceType = energyAnalysisSurface.SurfaceType;
            this.EnergySurfaceId = energyAnalysisSurface.Id;
            this.MappingId = CreateMappingId( energyAnalysisSurface.GetAnalyticalSpace(), energyAnalysisSurface );
            this.OriginatingElementDescription = energyAnalysisSurface.OriginatingElementDescription;
            this.CADObjectUniqueId = energyAnalysisSurface.CADObjectUniqueId;
            this.EnergyAnalysisSpaceName = energyAnalysisSurface.GetAnalyticalSpace().Name;
            this.SpatialElmentUniqueId = energyAnalysisSurface.GetAnalyticalSpace().CADObjectUniqueId;

            //-- Create the SelectionName..
            string surfaceType = this.SurfaceType.ToString();
            if (this.SurfaceType == EnergyAnalysisSurfaceType.Air)
                {
                surfaceType = "Opening";
                }
            if (this.OriginatingElementDescription != null && this.OriginatingElementDescription.Length > 0)
                {
                this.SelectionName =
                    string.Format( "Surface:{0}:{1}", 
                    surfaceType, this.OriginatingElementDescription.Remove( this.OriginatingElementDescription.LastIndexOf( "[" ) ) ).Replace(" ","");
                }
            else
                {
                this.SelectionName = string.Format( "Surface:{0}", surfaceType ).Replace( " ", "" );
                }
            }

        /// <summary>
        /// Special case constructor for when we have an interior partition wall that is really an opening
        /// (i.e. the wall runs through the middle of the space).
        /// </summary>      
        /// <param name="form">The form.</param>
        /// <param name="energyAnalysisSpace">The space the opening belongs to.<param>
        /// <param name="interiorPartionWall">The interior partition wall.</param>
        /// <param name="energyAnalysisSurfaceName">The energy surface name to be assigned (new).</param>
        /// <remarks>An opening is constructed from the interior partition wall instead of an EnergyAnalysisSurface since,
        /// in some cases, no EnergyAnalysisSurface exists.</remarks>
        public EnergySurfaceAssocInfo(FreeFormElement form, EnergyAnalysisSpace energyAnalysisSpace, 
            string energySurfaceId, Autodesk.Revit.DB.Wall interiorPartionWall, string energyAnalysisSurfaceName)                
            : base(form, energyAnalysisSurfaceName)
            {
            this.SurfaceType = EnergyAnalysisSurfaceType.InteriorWall;
            this.EnergySurfaceId = energySurfaceId;
            this.MappingId = energySurfaceId;
            string kind = string.Empty;
            kind = string.Format("{0} {1}", interiorPartionWall.WallType.Kind, interiorPartionWall.GetType().Name);
            this.OriginatingElementDescription = string.Format("{0}: {1} [{2}]", kind, interiorPartionWall.WallType.Name, interiorPartionWall.Id);
            this.CADObjectUniqueId = interiorPartionWall.UniqueId;
            this.EnergyAnalysisSpaceName = energyAnalysisSpace.Name;
            this.SpatialElmentUniqueId = energyAnalysisSpace.CADObjectUniqueId;

            //-- Create the SelectionName..
            if (this.OriginatingElementDescription != null && this.OriginatingElementDescription.Length > 0)
                {
                this.SelectionName = this.OriginatingElementDescription.Remove(this.OriginatingElementDescription.LastIndexOf("["));
                }
            else
                {
                this.SelectionName = this.SurfaceType.ToString();
                }
            }

        /// <summary>
        /// Create mapping ID.  
        /// </summary>
        /// <param name="energyAnalysisSpace"></param>
        /// <param name="energyAnalysisSurface"></param>
        /// <returns></returns>
        public static string CreateMappingId(EnergyAnalysisSpace energyAnalysisSpace, EnergyAnalysisSurface energyAnalysisSurface)
            {
            return energyAnalysisSpace.CADObjectUniqueId+energyAnalysisSurface.Id;
            }

        /// <summary>
        /// Add associativity based on face mappings provided by Revit. 
        /// </summary>       
        public void AddAssocMapping(AssocOutputInfo assocOutputInfo)
            {
            this.AddFaceAssocMapping(assocOutputInfo.AssociativityMapping);
            }

        /// <summary>
        /// Update Rennetor labels.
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

            IEnumerable<XElement> energySurfaceAssocInfos = xmlAssocInformation.Descendants("EnergySurfaceAssocInfo");
            if (energySurfaceAssocInfos.Count() > 0)
                {
                IEnumerable<XElement> xmlEnergySurfaceAssocInfoElements =
                    energySurfaceAssocInfos.Where(e => e.Descendants( "MappingId" ).FirstOrDefault().Value == this.MappingId);
                if (xmlEnergySurfaceAssocInfoElements.Count() > 0)
                    {
                    //-- Get the xml faces that correspond to this energySurface
                    List<XElement> xmlEnergySurfaceFaces = xmlEnergySurfaceAssocInfoElements.Descendants( "Face" ).ToList();
                    
                    List<FaceAssocInfo> faceAssocInfos = this.BodyAssocInfos[0].FaceAssocInfos;
                    for (int i = 0; i < faceAssocInfos.Count && i < xmlEnergySurfaceFaces.Count; i++)
                        {
                        faceAssocInfos[i].OldRennetorLabe = int.Parse( xmlEnergySurfaceFaces[i].Element( "RennetorLabel" ).Value );
                        }
                    
                    }
                }
            }

        /// <summary>
        /// Get XML representation of the energy surface.
        /// There are 5 basic instances of energy surface.
        /// a. EnergyAnalysisSurface has an underlying element.  The element is used for associativity.
        /// b. EnergyAnalysisSurface is a space separator.  i.e No Revit element.  
        /// Separators serve as build selections for space.  The origin unique Id and Element description 
        /// are null.  They can be used in Rennetor selections.  
        /// c. EnergyAnalysisSurface is an interior shade.  No underlying revit element.  Similar to b.
        /// d. EnergyAnalysisSurface is Adiabatic.  These may or may not have underlying element.
        /// e. EnergyAnalysisSurface is an 'interior partition'.  If the wall is used to separate to spaces, EnergyAnalysisSurface
        /// will not exist.  In this case, we need special handling in order to get associativity.
        /// For cases b, c, d, EnergyAnalysisSurface serves as build selection.  In cases a, e, the OriginatingElementDescription
        /// is used for selection creation...
        /// </summary>
        /// <returns>XElement</returns>
        public XElement ToXml()
            {
            //-- The EnergySurfaceAssocInfo element..
            XElement instanceInfo = new XElement( "EnergySurfaceAssocInfo",
                new XElement( "EnergySurfaceId", this.EnergySurfaceId ),
                new XElement( "MappingId", this.MappingId ),
                new XElement( "SurfaceType", this.SurfaceType ),
                new XElement( "EnergySpaceName", this.EnergyAnalysisSpaceName ),
                new XElement( "SpatialElementUniqueId", this.SpatialElmentUniqueId ),
                new XElement( "OriginatingElementDescription", this.OriginatingElementDescription )
                );

            XElement xml = base.ToXml();

            instanceInfo.Add( xml );

            return instanceInfo;
            }
        }
    }
