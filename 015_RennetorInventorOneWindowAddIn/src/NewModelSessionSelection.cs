/*
 * What a new model session is to start with: how the model is loaded, the .mph file and its
 * password when one is opened, and the Inventor file the model's geometry belongs to (empty when
 * the active document is used or a new part is to be made).
 */
using System;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling;

namespace Rennetor.InventorOneWindowAddIn
{
    public class NewModelSessionSelection : INewModelSessionSelection
    {
        public NewModelSessionSelection(ModelLoadOption loadOption, string optionalMphFilePath, string optionalMphPassword, string optionalInventorFilePath)
        {
            LoadOption = loadOption;
            OptionalMphFilePath = optionalMphFilePath;
            OptionalMphPassword = optionalMphPassword;
            OptionalInventorFilePath = optionalInventorFilePath;
        }

        public Action RunAfterFinish { get; set; }

        public ModelLoadOption LoadOption { get; private set; }

        public string OptionalMphFilePath { get; private set; }

        public string OptionalMphPassword { get; private set; }

        public string OptionalInventorFilePath { get; private set; }

        public bool? DirtyValueToSetBeforeStarting { get; set; }

        public bool SkipStartNewAnalysis { get; set; }
    }
}
