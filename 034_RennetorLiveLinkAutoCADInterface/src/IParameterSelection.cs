/*
 * Exposes an event that signals a request to open parameter selection.
 */
using System;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IParameterSelection
    {
        event EventHandler OpenParameterSelectionCommand;
    }
}
