/*
 * Models a saved window layout as a tree. A PerspectiveData holds ordered top-level groups, and a
 * group may hold other groups, hold views, or be an editor area with singleton views and one
 * editor view. Lookups walk the tree depth-first in child order and return the first match: either
 * the object with a given view tag or the group that directly holds it. Equality is value-based
 * over the ID, orientation, flags and the ordered child groups, whose own equality adds tag and
 * sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rennetor.Logging;

namespace MineLia.Controls {
    /// <summary>
    /// Equality is by ViewTag alone, using ordinal string comparison; two null tags are equal.
    /// </summary>
    public abstract class PerspectiveObject {

        public string ViewTag { get; set; } // Corresponds to views in MainWindow.

        // These are needed by perspective definitions when storing, for example.
        public override bool Equals(object obj) {
            PerspectiveObject o = obj as PerspectiveObject;
            if(o == null) {
                return false;
            }
            return this.ViewTag == o.ViewTag;
        }
        public override int GetHashCode() {
            // Not really important. Just makes FxCop happy.
            throw new Exception("Implement GetHashCode() if needed");
        }
    }

    public abstract class AbstractPerspectiveObjectGroup : PerspectiveObject {
        public double RelativeSize { get; set; }
        public double AbsoluteSize { get; set; }

        /// <summary>
        /// Default answers for groups that hold no document; virtual so group types can report
        /// otherwise.
        /// </summary>
        public virtual bool IsDocument(string viewIDPrefix) {
            return false;
        }

        public virtual bool HasDocumentPane() {
            return false;
        }

        /// <summary>
        /// Adds exact double comparison of both sizes to the tag check, so 0.5 and 0.5000001
        /// differ. Through this method the concrete subtype of the other object is not compared.
        /// </summary>
        public override bool Equals(object obj) {
            if(!base.Equals(obj)) {
                return false;
            }
            AbstractPerspectiveObjectGroup o = obj as AbstractPerspectiveObjectGroup;
            if(o == null) {
                return false;
            }
            return this.RelativeSize == o.RelativeSize && this.AbsoluteSize == o.AbsoluteSize;
        }
    }

    /// <summary>
    /// Defines a stack of views (or other containers) which can be used to create a perspective
    /// </summary>
    public class PerspectiveData {

        public string PerspectiveID { get; set; }
        public string Orientation { get; set; } // HORIZONTAL / VERTICAL
        public bool Fixed { get; set; }
        public bool IsCurrent { get; set; }
        public List<AbstractPerspectiveObjectGroup> Children { get; set; }

        public enum LayoutOrientation { HORIZONTAL, VERTICAL }

        public PerspectiveData() {
            Children = new List<AbstractPerspectiveObjectGroup>();
        }

        public LayoutOrientation GetOrientation() {
            // Case-insensitive, so "vertical" and "Vertical" both give VERTICAL. A null
            // Orientation throws ArgumentNullException and an unknown name throws
            // ArgumentException. A numeric string such as "1" also parses, to VERTICAL.
            return (LayoutOrientation) Enum.Parse(typeof(LayoutOrientation), Orientation, true);
        }

        /// <summary>
        /// Searches top-level groups in order and returns the first object whose ViewTag matches,
        /// or null if none does.
        /// </summary>
        public PerspectiveObject GetPerspectiveObject(string tag) {
            foreach(AbstractPerspectiveObjectGroup c in Children) {
                PerspectiveObject o = get(c, tag);
                if(o != null) {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// True as soon as any top-level group reports a document; nested groups are consulted only
        /// through a group's own override.
        /// </summary>
        public bool IsDocument(string viewIDPrefix) {
            foreach(AbstractPerspectiveObjectGroup c in Children) {
                if (c.IsDocument(viewIDPrefix)) {
                    return true;
                }
            }
            return false;
        }

        private PerspectiveObject get(PerspectiveObject o, string tag) {
            // A group itself can match, so a container's tag is found as well as a view's.
            if(o.ViewTag == tag) {
                return o;
            }
            PerspectiveObjectGroupContainer c = o as PerspectiveObjectGroupContainer;
            if(c != null) {
                foreach(PerspectiveObject oc in c.Children) {
                    PerspectiveObject retV = get(oc, tag);
                    if(retV != null) {
                        return retV;
                    }
                }
            }
            PerspectiveObjectViewContainer r = o as PerspectiveObjectViewContainer;
            if(r != null) {
                // Views inside a view container are compared directly rather than recursed into.
                foreach(PerspectiveObjectView ro in r.Children) {
                    if(ro.ViewTag == tag) {
                        return ro;
                    }
                }
            }
            // Singleton views are checked before the editor view. EditorView must be non-null
            // here, because get reads its ViewTag.
            PerspectiveObjectEditorArea ea = o as PerspectiveObjectEditorArea;
            if(ea != null) {
                foreach(PerspectiveObjectView so in ea.SingletonViews) {
                    PerspectiveObject soRetV = get(so, tag);
                    if(soRetV != null) {
                        return soRetV;
                    }
                }
                PerspectiveObject eaRetV = get(ea.EditorView, tag);
                if(eaRetV != null) {
                    return eaRetV;
                }
            }
            return null;
        }

        public AbstractPerspectiveObjectGroup GetContainerOfView(string tag) {
            foreach(AbstractPerspectiveObjectGroup c in Children) {
                AbstractPerspectiveObjectGroup perspectiveObject = getContainer(c, tag);
                if(perspectiveObject != null) {
                    return perspectiveObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike get, this never tests the node's own tag: the result is the innermost group that
        /// lists the view as a direct child. Example: a view inside a view container nested in a
        /// group container returns the view container.
        /// </summary>
        private AbstractPerspectiveObjectGroup getContainer(PerspectiveObject o, string tag) {
            PerspectiveObjectGroupContainer c = o as PerspectiveObjectGroupContainer;
            if(c != null) {
                foreach(PerspectiveObject oc in c.Children) {
                    AbstractPerspectiveObjectGroup perspectiveObject = getContainer(oc, tag);
                    if(perspectiveObject != null) {
                        return perspectiveObject;
                    }
                }
            }
            PerspectiveObjectViewContainer r = o as PerspectiveObjectViewContainer;
            if(r != null) {
                foreach(PerspectiveObjectView ro in r.Children) {
                    if(ro.ViewTag == tag) {
                        return r;
                    }
                }
            }
            PerspectiveObjectEditorArea ea = o as PerspectiveObjectEditorArea;
            if(ea != null) {
                // Checks the editor view first, then the singleton views; a match in either
                // returns the editor area itself.
                if(ea.EditorView.ViewTag == tag) {
                    return ea;
                }
                foreach(PerspectiveObjectView so in ea.SingletonViews) {
                    if(so.ViewTag == tag) {
                        return ea;
                    }
                }
            }
            return null;
        }

        // These are needed by perspective definitions when storing, for example.
        public override bool Equals(object obj) {
            PerspectiveData o = obj as PerspectiveData;
            if(o == null) {
                return false;
            }
            // Children must be non-null on both sides. SequenceEqual compares groups pairwise with
            // their Equals, so order matters and the same groups in another order are unequal.
            return this.PerspectiveID == o.PerspectiveID && 
                this.Orientation == o.Orientation &&
                this.Fixed == o.Fixed &&
                this.IsCurrent == o.IsCurrent &&
                this.Children.SequenceEqual(o.Children);
        }

        public override int GetHashCode() {
            // Not really important. Just makes FxCop happy.
            throw new Exception("Implement GetHashCode() if needed");
        }
    }
}
