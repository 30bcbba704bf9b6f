/*
 * Receives file commands from the server: opening a library model is passed to an action that may
 * be set, and a save request is answered back to the server.
 */
using System;

namespace MineLia {
    public class FileCallback {

        private IDesktopUtils desktopUtils;

        public Action<string> OpenModelLibraryModelAction { get; set; }

        public FileCallback(IDesktopUtils desktopUtils) {
            this.desktopUtils = desktopUtils;
        }

        public void OpenModelLibraryModel(string fileName) {
            // With no action set, the request is dropped silently.
            if (OpenModelLibraryModelAction != null) {
                OpenModelLibraryModelAction(fileName);
            }
        }

        public void SaveChanges() {
            bool modelSaved = true;
            // modelSaved is fixed at true, so the answer sent here is "true".
            desktopUtils.SendAnswerToServer("SaveChanges", modelSaved ? "true" : "false");
        }

    }
}
