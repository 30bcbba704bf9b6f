/*
 * MEF contract for test automation: close, open and quit commands, and a FileName property. It
 * raises events when those commands fail, and events for allowing or stopping the zero-document
 * state.
 */
using System;
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(ITestAutomation))]
    public interface ITestAutomation
    {
        event EventHandler AutocadCommandsErrorCloseFailed;
        event EventHandler AutocadCommandsErrorOpenFailed;
        event EventHandler AutocadCommandsErrorQuitFailed;
        event EventHandler AllowZeroDocumentsCommand;
        event EventHandler StopZeroDocumentsCommand;

        string FileName { get; set; }
        void CMPH_CLOSE();
        void CMPH_OPEN();
        void CMPH_QUIT();
    }
}
