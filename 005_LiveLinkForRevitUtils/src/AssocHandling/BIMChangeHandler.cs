/*
 * Records, as local DateTime.Now, when the last nonempty batch of deleted, added or modified Revit
 * element ids was reported; the ids themselves are not stored.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class BIMChangeHandler
    {
        public DateTime LastBIMChange { get; private set; }

        public void ClearTrackedChanges()
        {
        }

        public void DeletedElementIds(ICollection<ElementId> deletedElementIds)
        {
            // A null or empty collection leaves LastBIMChange unchanged, and it stays
            // DateTime.MinValue until the first real change is reported.
            if (deletedElementIds != null && deletedElementIds.Count > 0)
            {
                LastBIMChange = DateTime.Now;
            }
        }
        public void AddedElementIds(ICollection<ElementId> addedElementIds)
        {
            if (addedElementIds != null && addedElementIds.Count > 0)
            {
                LastBIMChange = DateTime.Now;
            }        
        }

        public void ModifiedElementIds(ICollection<ElementId> modifiedElementIds)
        {
            if (modifiedElementIds != null && modifiedElementIds.Count > 0)
            {
                LastBIMChange = DateTime.Now;
            }
        }
    }
}
