/*
 * Identifies one drawing object by its AutoCAD Handle and ObjectId, and records its
 * synchronization tagging.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IDrawingEntity
    {
        /// <summary>
        /// A Handle is saved with the drawing and stays the same across sessions, while an ObjectId
        /// is valid only in the current session.
        /// </summary>
        Handle Handle { get; set; }
        ObjectId ObjectId { get; set; }
        Guid SyncId { get; set; }
        bool HasExtensionDictionary { get; set; }
        bool HasSynchronizationTag { get; set; }
        string SynchronizationVersion { get; set; }
    }
}
