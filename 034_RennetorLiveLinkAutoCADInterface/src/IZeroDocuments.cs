/*
 * Exposes events for allowing or stopping the zero-document state.
 */
using System;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IZeroDocuments
    {
        event EventHandler AllowZeroDocumentsCommand;
        event EventHandler StopZeroDocumentsCommand;
    }
}
