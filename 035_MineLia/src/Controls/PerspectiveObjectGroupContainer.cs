/*
 * Describes a layout node that holds nested groups in a given orientation. Document checks run
 * recursively through the children, and the first child that answers true decides. An empty
 * container is never a document and has no document pane. Orientation is kept as text and is
 * turned into an enum only when asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MineLia.Controls {
    public class PerspectiveObjectGroupContainer : AbstractPerspectiveObjectGroup {
        public string Orientation { get; set; }

        public List<AbstractPerspectiveObjectGroup> Children { get; protected set; }

        public PerspectiveObjectGroupContainer() {
            Children = new List<AbstractPerspectiveObjectGroup>();
        }

        public PerspectiveData.LayoutOrientation GetOrientation() {
            // Case is ignored here, so "horizontal" and "Horizontal" give the same value; an
            // unknown or null string makes Enum.Parse throw.
            return (PerspectiveData.LayoutOrientation)Enum.Parse(typeof(PerspectiveData.LayoutOrientation), Orientation, ignoreCase: true);
        }

        /// <summary>
        /// Searches depth-first through the children and stops at the first child that claims the
        /// ID.
        /// </summary>
        public override bool IsDocument(string viewIDPrefix) {
            foreach (AbstractPerspectiveObjectGroup child in Children) {
                if (child.IsDocument(viewIDPrefix)) {
                    return true;
                }
            }
            return false;
        }

        public override bool HasDocumentPane() {
            foreach (AbstractPerspectiveObjectGroup child in Children) {
                if(child.HasDocumentPane()) {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) {
                return false;
            }

            var po = obj as PerspectiveObjectGroupContainer;
            if (po == null) { return false; }

            // Orientation is compared as exact text, unlike GetOrientation, so two strings that
            // differ only in case count as unequal here. Children must be in the same order to
            // match.
            return Orientation == po.Orientation && Children.SequenceEqual(po.Children);
        }
    }
}
