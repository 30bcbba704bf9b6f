namespace LiveLinkForRevitUtils.AssocHandling
    {
    /// <summary>
    /// FaceAssocInfo holds all information about associativity of a single Face,
    /// ala Face1, Face2, Face3... 
    /// </summary>
    public class FaceAssocInfo
        {
        public int RennetorLabel { get; set; }

        public int OldRennetorLabe { get; set; }

        /// <summary>
        /// Autodesk.Revit.DB.Face Id.  This changes each time the geometry is updated.
        /// </summary>
        public int FaceId { get; set; }

        /// <summary>
        /// Stable representation.  The index number in the stable representation 
        /// will always match the cxField label.
        /// </summary>
        public string StableRepresentation { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public FaceAssocInfo( int rennetorLabel,
            int oldRennetorLabe,             
            string stableRepresentation, 
            int faceId )
            {
            FaceId = faceId;
            StableRepresentation = stableRepresentation;
            OldRennetorLabe = oldRennetorLabe;            
            RennetorLabel = rennetorLabel;
            }
        }
    }
