/*
 * Describes the editor area of a layout: the editor view plus a fixed set of singleton views, all
 * of which count as documents. It always reports a document pane, and equality adds the editor and
 * singleton views to the base comparison.
 */
using System;
using System.Linq;

namespace MineLia.Controls {
    public class PerspectiveObjectEditorArea : AbstractPerspectiveObjectGroup {
        public PerspectiveObjectView EditorView { get; set; }

        public PerspectiveObjectView[] SingletonViews;

        public override bool IsDocument(string viewIDPrefix) {
            if (viewIDPrefix == null) {
                return false;
            }
            // The editor view matches by prefix, so any ID beginning with its tag is a document,
            // while singleton views need an exact match. EditorView and SingletonViews must both
            // be set, or this throws.
            return viewIDPrefix.StartsWith(EditorView.ViewTag) || SingletonViews.Any((v) => viewIDPrefix == v.ViewTag);
        }

        public override bool HasDocumentPane() {
            return true;
        }

        public override bool Equals(object obj) {
            if(!base.Equals(obj)) {
                return false;
            }

            var po = obj as PerspectiveObjectEditorArea;
            if(po == null) { return false; }

            // Singleton views are compared in order, so the same views in a different order are
            // not equal; both arrays must be non-null.
            return Object.Equals(EditorView, po.EditorView) && SingletonViews.SequenceEqual(po.SingletonViews);
        }
    }
}
