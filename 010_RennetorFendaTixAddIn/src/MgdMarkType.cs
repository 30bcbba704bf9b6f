/*
 * Numbers mark types 0 to 16: MGD_ marks for undefined, selected, locked, suppressed, unpickable
 * and feature states, then mgdMT marks for points, edges, boundaries and acoustic boundaries plus
 * their disabled forms.
 */
namespace Rennetor.FendaTix.AddIn
{
    public enum MgdMarkType
    {
        MGD_MarkTypeUndefined = 0,
        MGD_MarkSelected = 1,
        MGD_MarkLocked = 2,
        MGD_MarkSuppressed = 3,
        MGD_MarkUnpickable = 4,
        MGD_MarkFeature1 = 5,
        MGD_MarkFeature2 = 6,
        MGD_MarkFeature3 = 7,
        MGD_MarkFeatureLastNr = 8,
        mgdMTPoint = 9,
        mgdMTEdge = 10,
        mgdMTBoundary = 11,
        mgdMTAcousticBoundary = 12,
        mgdMTDisabledPoint = 13,
        mgdMTDisabledEdge = 14,
        mgdMTDisabledBoundary = 15,
        mgdMTDisabledAcousticBoundary = 16
    }
}
