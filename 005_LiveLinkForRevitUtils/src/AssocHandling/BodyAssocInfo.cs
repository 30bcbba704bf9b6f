/*
 * Pairs a body name with the face association list passed to the constructor, which replaces the
 * field's initial empty list, so a null argument leaves it null.
 */
using System.Collections.Generic;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class BodyAssocInfo
    {
        public string BodyName { get; set; }
        public List<FaceAssocInfo> FaceAssocInfos = new List<FaceAssocInfo>();

        public BodyAssocInfo(string bodyName, List<FaceAssocInfo> faceAssocInfos)
        {
            BodyName = bodyName;
            FaceAssocInfos = faceAssocInfos;
        }
    }
}
