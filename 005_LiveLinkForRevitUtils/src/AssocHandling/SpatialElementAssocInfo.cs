using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using RENNETOR.LiveLink.Revit.Interfaces;
using System.Xml.Linq;

namespace LiveLinkForRevitUtils.AssocHandling
    {
    /// <summary>
    /// SpatialElementAssocInfo holds associativity for a single SpatialElement.
    /// </summary>
    public class SpatialElementAssocInfo : ElementAssocInfo
        {
        public string SpatialElementName { get; set; }

        /// <summary>
        /// Uniqueid for the SpatialElement.
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// Selection name composed of SpatialElement name and level
        /// </summary>
        public string SelectionName { get; set; }

        public Dictionary<string, List<int>> FaceSelections = new Dictionary<string, List<int>>();

        /// <summary>
        /// Temprory storage for the SpatialElement's FreeFormFaces to form
        /// free form faces used in construction of the FemModel..  
        /// Note:  These free faces get regenerated for each geometry rebuilt.
        /// They are used to map to an AssocInfo hierarchy, and it can be garbage 
        /// collected afte AssocInfo is created...
        /// </summary>
        public Dictionary<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.Face> SpatialElementFacesToFormFaces { get; set; }

        /// <summary>
        /// Constructor, used to create a derived SpatialElementAssocInfo instance
        /// </summary>
        public SpatialElementAssocInfo( Autodesk.Revit.DB.SpatialElement spatialElement, FreeFormElement form, ILogger logger)
            : base(form, spatialElement.Name)
            {
            try
                {
                if (spatialElement != null)
                    {                                            
                    this.SpatialElementName = spatialElement.Name;
                    this.UniqueId = spatialElement.UniqueId;
                    }
                }
            catch (Exception e)
                {
                logger.LogException( e );
                }
            }

        /// <summary>
        /// Add associativity information for the form used by the FemModel.
        /// </summary>
        /// <param name="assocOutputInfo"></param>
        public void AddAssocMapping( AssocOutputInfo assocOutputInfo )
            {
            //-- Spaces/Air
            this.AddFaceAssocMapping( assocOutputInfo.AssociativityMapping );

            //-- Selections
            this.AddSelectionMapping( assocOutputInfo.SelectionMapping );
            }

        /// <summary>
        /// Add header for SpatialElements in the SpatialElement associativity mapping
        /// </summary>
        /// <param name="sb"></param>
        new protected void AddAssocMappingHeader( StringBuilder sb )
            {
            sb.AppendLine( "Transform: None" );
            sb.AppendLine( "InstanceID: " + this.InstanceID );
            sb.AppendLine( "InstanceName: " + this.Name );
            }        

        /// <summary>
        /// Set the selection name of the SpatialElement.
        /// </summary>
        /// <param name="sb"></param>
        private void AddSelectionMapping( StringBuilder sb )
            {
            //-- Save off the SelectionName..
            this.SelectionName = string.Format( "{0}:{1}", "Air", this.SpatialElementName);
            }

        /// <summary>
        /// Update the 'old' FaceAssocInfo.RennetorLabels from the xml file...
        /// This will match on cxField Index/ xml StableRepresentation Index..
        /// If they dont match, then newFaceAssocInfo.OldRennetorLabels == newFaceAssocInfo.RennetorLabel,
        /// If they match, then newFaceAssocInfo.OldRennetorLabels different than newFaceAssocInfo.RennetorLabel
        /// </summary>
        /// <param name="xmlAssocInformation"></param>
        public void UpdateOldLabels(XDocument xmlAssocInformation)
            {
            //-- Null check...
            if (xmlAssocInformation == null
                || this.BodyAssocInfos == null
                || this.BodyAssocInfos.Count() == 0)
                {
                return;
                }

            string[] splitter = { ":" };
            IEnumerable<XElement> spatialElementAssocInfos = xmlAssocInformation.Descendants( "SpatialElementAssocInfo" );
            if (spatialElementAssocInfos.Count() > 0)
                {
                IEnumerable<XElement> xmlSpatialElementAssocInfoElements =
                    spatialElementAssocInfos.Where(e => e.Descendants( "UniqueId" ).FirstOrDefault().Value == this.UniqueId);
                if (xmlSpatialElementAssocInfoElements.Count() > 0)
                    {                    
                    //-- Get the xml faces that correspond to this SpatialElement/body.
                    //-- Only one SpatialElement/body per SpatialElementAssocInfo.
                    List<XElement> xmlBodyFaces = xmlSpatialElementAssocInfoElements.Descendants( "Face" ).ToList();
                    if (xmlBodyFaces.Count > 0)
                        {
                        List<FaceAssocInfo> faceAssocInfos = this.BodyAssocInfos[0].FaceAssocInfos;
                        //-- loop over the CxField faces
                        for(int i = 0; i < faceAssocInfos.Count; i++)
                            {
                            XElement xmlFaceElement = xmlBodyFaces.Where(
                                f => f.Descendants( "StableRepresentation" ).FirstOrDefault().Value.Split( splitter, StringSplitOptions.RemoveEmptyEntries )[1]
                                == faceAssocInfos[i].StableRepresentation.Split( splitter, StringSplitOptions.RemoveEmptyEntries )[1]
                                ).FirstOrDefault();
                            if (xmlFaceElement != null)
                                {
                                faceAssocInfos[i].OldRennetorLabe = int.Parse(
                                    xmlFaceElement.Element( "RennetorLabel" ).Value );
                                }
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Get the XML representation of this SpatialElementAssocInfo, including all
        /// BodyAssocinfos...
        /// </summary>
        /// <returns></returns>
        public XElement ToXml()
            {
            XElement instanceInfo = new XElement( "SpatialElementAssocInfo",
                new XElement( "SpatialElementName", this.SpatialElementName ),
                new XElement( "UniqueId", this.UniqueId )
                );

            XElement baseXml = base.ToXml();
        
            instanceInfo.Add( baseXml );

            return instanceInfo;
            }
        }
    }
