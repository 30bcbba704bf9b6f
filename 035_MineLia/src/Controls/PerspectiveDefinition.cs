/*
 * Holds one perspective's layout: the data it was built from, maps that tie temporary views to the
 * views they sit beside and to their side of the editor pane, and the view objects split into
 * temporary and non-temporary ones. The constructor only creates empty maps, so other code must
 * fill them before HasMatchingViews can give a useful answer. Type and GetViewToEditorPaneRelation
 * turn stored strings into enum values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MineLia.Controls {
    public class PerspectiveDefinition {
        public PerspectiveData Data { get; private set; }

        public enum ViewToEditorPaneRelation { LEFT_OF_EDITOR, OVER_EDITOR, RIGHT_OF_EDITOR, BELOW_EDITOR }

        /* Views to relations */

        public PerspectiveUtil.PerspectiveType Type {
            get {
                // Parsed again on every read, ignoring case; an ID that names no PerspectiveType
                // makes Enum.Parse throw.
                return PerspectiveUtil.String2Type(Data.PerspectiveID);
            }
        }
        public Dictionary<string, string> SiblingToTemporaryViews { get; private set; }
        public Dictionary<string, List<string>> TemporaryViewToUnsiblingedViews { get; private set; }
        public Dictionary<string, ViewToEditorPaneRelation> TemporaryViewToRelationToEditor { get; private set; }
        /// <summary>
        /// Keys listed here are left out of the comparison in HasMatchingViews, even when they are
        /// also keys of AllNonTemporaryViews.
        /// </summary>
        public List<string> NonTemporaryDocuments = new List<string>();

        /* Views in object information */

        public Dictionary<string, PerspectiveObjectView> TemporaryViews { get; private set; }
        public Dictionary<string, PerspectiveObjectView> AllNonTemporaryViews { get; private set; }

        public PerspectiveDefinition(PerspectiveData data) {
            Data = data;
            SiblingToTemporaryViews = new Dictionary<string, string>();
            TemporaryViewToUnsiblingedViews = new Dictionary<string, List<string>>();
            TemporaryViewToRelationToEditor = new Dictionary<string, ViewToEditorPaneRelation>();

            TemporaryViews = new Dictionary<string, PerspectiveObjectView>();
            AllNonTemporaryViews = new Dictionary<string, PerspectiveObjectView>();
        }

        /// <summary>
        /// True when the requested tags, minus those that belong to temporary views, are exactly
        /// the non-temporary views that are not documents. Example: non-temporary keys {A, B, Doc}
        /// with Doc in NonTemporaryDocuments, temporary key T, and requested {A, B, T1}: T1 starts
        /// with T and is dropped, so {A, B} is compared with {A, B} and the result is true.
        /// </summary>
        public bool HasMatchingViews(SortedSet<string> viewTags) {
            SortedSet<string> tags = new SortedSet<string>();
            tags.UnionWith(AllNonTemporaryViews.Keys.Except(NonTemporaryDocuments));

            // A requested tag is skipped if it starts with any temporary view key, so numbered
            // instances of a temporary view are never counted.
            return tags.SetEquals(viewTags.Where((v) => {
                foreach(var tmp in TemporaryViews.Keys) {
                    if(v.StartsWith(tmp)) {
                        return false;
                    }
                }
                return true;
            }));
        }

        /// <summary>
        /// The match is exact and case-sensitive against the enum names; any other string,
        /// including null, gives null rather than throwing.
        /// </summary>
        public static ViewToEditorPaneRelation? GetViewToEditorPaneRelation(string value) {
            ViewToEditorPaneRelation? viewToEditorPaneRelation = null;
            if(ViewToEditorPaneRelation.LEFT_OF_EDITOR.ToString().Equals(value)) {
                viewToEditorPaneRelation = ViewToEditorPaneRelation.LEFT_OF_EDITOR;
            } else if(ViewToEditorPaneRelation.OVER_EDITOR.ToString().Equals(value)) {
                viewToEditorPaneRelation = ViewToEditorPaneRelation.OVER_EDITOR;
            } else if(ViewToEditorPaneRelation.RIGHT_OF_EDITOR.ToString().Equals(value)) {
                viewToEditorPaneRelation = ViewToEditorPaneRelation.RIGHT_OF_EDITOR;
            } else if(ViewToEditorPaneRelation.BELOW_EDITOR.ToString().Equals(value)) {
                viewToEditorPaneRelation = ViewToEditorPaneRelation.BELOW_EDITOR;
            }
            return viewToEditorPaneRelation;
        }
    }
}
