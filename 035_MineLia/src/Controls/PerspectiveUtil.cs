using System;

namespace MineLia.Controls {
    public class PerspectiveUtil {

        public enum PerspectiveType { SETTINGS_BELOW_PERSPECTIVE, SETTINGS_RIGHT_PERSPECTIVE, FULLWINDOW_PERSPECTIVE,
                                        BUILDER_PERSPECTIVE_REGULAR, BUILDER_PERSPECTIVE, APPLICATION_MODEL_PERSPECTIVE, APPLICATION_EDITOR_PERSPECTIVE }

        public static PerspectiveType String2Type(string perspective) {
            return (PerspectiveType)Enum.Parse(typeof(PerspectiveType), perspective, ignoreCase: true);
        }
    }
}
