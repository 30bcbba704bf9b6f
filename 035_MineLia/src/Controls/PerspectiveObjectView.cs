/*
 * Carries the settings of one view in a layout: flags for detaching, auto-hide, title,
 * persistence, optional and temporary use, startup display, plus content and style strings. The
 * default floating side is stored as text and parsed into the Floating enum when needed. Equality
 * adds every one of these settings to the base comparison.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MineLia.Controls {
    public class PerspectiveObjectView : PerspectiveObject {
        public bool Detachable { get; set; }

        public enum Floating { NONE, LEFT, TOP, RIGHT, BOTTOM }
        /// <summary>
        /// Stored as text; GetDefaultFloating turns it into a Floating value.
        /// </summary>
        public string DefaultFloating { get; set; }

        public bool CanAutoHide { get; set; }

        public bool ShowTitle { get; set; }

        public bool Persistent { get; set; }

        /// <summary>
        /// If true, then always open this viewpart in RENNETOR Server
        /// </summary>
        public bool AlwaysOpenOnServer { get; set; }

        public bool Optional { get; set; }

        /// <summary>
        /// A temporary view is one that PerspectiveDefinition keeps apart from the other views and
        /// leaves out of its view matching.
        /// </summary>
        public bool Temporary { get; set; }

        public bool ShowAtStartup { get; set; }

        public string ContentType { get; set; }

        public string StyleTag { get; set; }

        public Floating GetDefaultFloating() {
            return GetDefaultFloating(DefaultFloating);
        }

        public static Floating GetDefaultFloating(string defaultFloating) {
            // Case is ignored, so "left" gives LEFT; a null value or a name not in Floating makes
            // Enum.Parse throw.
            return (Floating)Enum.Parse(typeof(Floating), defaultFloating, ignoreCase: true);
        }

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) {
                return false;
            }

            var po = obj as PerspectiveObjectView;
            if (po == null) { return false; }

            // DefaultFloating is compared as raw text, so "left" and "LEFT" differ here even
            // though both parse to LEFT.
            return Detachable == po.Detachable && DefaultFloating == po.DefaultFloating && CanAutoHide == po.CanAutoHide &&
                ShowTitle == po.ShowTitle && Persistent == po.Persistent && AlwaysOpenOnServer == po.AlwaysOpenOnServer &&
                Optional == po.Optional && Temporary == po.Temporary && ShowAtStartup == po.ShowAtStartup && ContentType == po.ContentType &&
                StyleTag == po.StyleTag;
        }
    }
}
