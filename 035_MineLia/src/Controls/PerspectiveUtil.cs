/*
 * Lists the known perspective kinds and parses perspective IDs into them. The enum mixes
 * upper-case names with mixed-case and lower-case ones; parsing ignores case, so the spelling of a
 * stored ID does not have to match.
 */
using System;

namespace MineLia.Controls {
    public class PerspectiveUtil {

        public enum PerspectiveType { SETTINGS_BELOW_PERSPECTIVE, SETTINGS_RIGHT_PERSPECTIVE, FULLWINDOW_PERSPECTIVE,
                                        BUILDER_PERSPECTIVE_REGULAR, BUILDER_PERSPECTIVE, APPLICATION_MODEL_PERSPECTIVE, APPLICATION_EDITOR_PERSPECTIVE,
                                        // the desktop's own perspectives and the types it stores in its desktop file
                                        Advanced, BLANK, DEFAULT, Design, HEADLESS, HOME, MESH, MOBILE, MeshStub, Model, None, WelcomeScreen,
                                        desktop, encapsulated, normal, presentation, presentationFullScreen }

        public static PerspectiveType String2Type(string perspective) {
            // Enum.Parse also accepts a numeric string, so "2" gives FULLWINDOW_PERSPECTIVE; a
            // null or unknown name throws.
            return (PerspectiveType)Enum.Parse(typeof(PerspectiveType), perspective, ignoreCase: true);
        }
    }
}
