/*
 * Keeps 3D canvases per view tag and then per widget path, creating the outer map on first add.
 * Disposing by tag, or every canvas when the tag is null, releases the canvases and then forgets
 * them. CopyCanvases puts the same canvas objects into another cache, so both then refer to the
 * same instances.
 */
using System;
using System.Collections.Generic;

using Rennetor.Util;

namespace MineLia.Util {
    public class CanvasCache {

        private Dictionary<string, Dictionary<string, ICanvas3D>> canvases;

        public void DisposeCanvases(string viewTag) {
            // The canvases are disposed before their entries are removed; GetCanvases returns the
            // live values, so removing first would leave nothing to dispose. A null tag means
            // every view.
            foreach (ICanvas3D canvas in GetCanvases(viewTag)) {
                if (canvas != null) {
                    canvas.Dispose();
                }
            }
            if (canvases != null) {
                if (viewTag == null) {
                    canvases.Clear();
                } else {
                    canvases.Remove(viewTag);
                }
            }
        }

        /// <summary>
        /// A widget path may be added only once per view; a second add throws. The view map for a
        /// tag is created on its first canvas.
        /// </summary>
        public void AddCanvas(string viewTag, string widgetPath, ICanvas3D canvas) {
            if (canvases == null) {
                canvases = new Dictionary<string, Dictionary<string, ICanvas3D>>();
            }
            if (!canvases.ContainsKey(viewTag)) {
                canvases.Add(viewTag, new Dictionary<string, ICanvas3D>());
            }
            if (canvases[viewTag].ContainsKey(widgetPath)) {
                throw new Exception("Multiple canvases with the widget path '" + widgetPath + ".");
            }
            canvases[viewTag].Add(widgetPath, canvas);
        }

        public ICanvas3D GetCanvas(string viewTag, string widgetPath) {
            if (canvases == null) {
                return null;
            }
            // Unknown view or widget path gives null rather than throwing.
            if (canvases.ContainsKey(viewTag) && canvases[viewTag].ContainsKey(widgetPath)) {
                return canvases[viewTag][widgetPath];
            }
            return null;
        }

        /// <summary>
        /// Returns objects, not typed canvases, and an empty array when nothing matches. For a null
        /// tag the canvases of every view are gathered into one new list.
        /// </summary>
        public IEnumerable<object> GetCanvases(string viewTag) {
            if (canvases == null) {
                return new object[0];
            }
            if (viewTag == null) {
                List<object> cs = new List<object>();
                foreach (var view in canvases.Values) {
                    cs.AddRange(view.Values);
                }
                return cs;
            }
            if (canvases.ContainsKey(viewTag)) {
                return canvases[viewTag].Values;
            }
            return new object[0];
        }

        /// <summary>
        /// The target gets the same instances, not new ones; disposing through one cache affects
        /// canvases the other still holds. A widget path already in the target makes AddCanvas
        /// throw part way through the copy.
        /// </summary>
        public void CopyCanvases(CanvasCache copyTo) {
            if (canvases != null) {
                foreach (KeyValuePair<string, Dictionary<string, ICanvas3D>> viewEntry in canvases) {
                    string viewTag = viewEntry.Key;
                    foreach (KeyValuePair<string, ICanvas3D> canvasEntry in viewEntry.Value) {
                        copyTo.AddCanvas(viewTag, canvasEntry.Key, canvasEntry.Value);
                    }
                }
            }
        }

    }
}
