/*
 * Describes a chosen session start: a ModelLoadOption, an optional Mph path and password, a
 * nullable dirty flag, a skip flag for the new analysis and an action to run afterwards.
 */
using System;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    public interface INewModelSessionSelection
    {
        Action RunAfterFinish { get; set; }

        ModelLoadOption LoadOption { get; }

        string OptionalMphFilePath { get; }

        string OptionalMphPassword { get; }

        bool? DirtyValueToSetBeforeStarting { get; set; }

        bool SkipStartNewAnalysis { get; set; }
    }
}
