/*
 * Groups views that share one pane, with a flag for standalone use; equality adds the flag and the
 * ordered list of child views to the base comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MineLia.Controls {
    public class PerspectiveObjectViewContainer : AbstractPerspectiveObjectGroup {

        public bool IsStandalone { get; set; }

        public List<PerspectiveObjectView> Children { get; protected set; }

        public PerspectiveObjectViewContainer() {
            Children = new List<PerspectiveObjectView>();
        }

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) {
                return false;
            }

            var po = obj as PerspectiveObjectViewContainer;
            if (po == null) { return false; }

            // The child lists must hold equal views in the same order.
            return IsStandalone == po.IsStandalone && Children.SequenceEqual(po.Children);
        }
    }
}
