/*
 * Icon description sent as a name plus decoration names in text form. Decorations converts those
 * names into enumeration values once and caches the result. DecorationIcon maps each enumeration
 * value to an overlay image file name, or to null for a few values that have no file.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData {

    public class NIcon {

        /// <summary>
        /// Members are matched by name, ignoring case, against the strings in DecorationStrs.
        /// </summary>
        public enum Decoration { AFTER_CURRENT, ANALYSIS_CASE_DISABLED, ANALYSIS_CASE_DOF, ANALYSIS_CASE_SOLVE_FOR,
            COMPUTE, CONSTRAINT_GROUP, CONTEXT_ADD, CONTRIBUTES, CURRENT, CURRENT_NOT_BUILT, DISABLED, DISABLED_TREE,
            EDITED, ENABLED_TREE, ERROR, FALLBACK, HARMONIC_PERTURBATION, LOAD_GROUP, LOCKED, NEEDS_REBUILD, OVERRIDDEN,
            OVERRIDES, PHYSICS_DEFAULT, SKIP, USE_AS_SOURCE, WARNING, UNDECORATED
        }

        /// <summary>
        /// Cache filled by Decorations on its first call; it stays null until then.
        /// </summary>
        private List<Decoration> decorations;
        public string Name { get; set; }
        public List<string> DecorationStrs { get; protected set; }

        public NIcon() {
            DecorationStrs = new List<string>();
        }

        /// <summary>
        /// Parses every string in DecorationStrs ignoring case and keeps their order, so "warning"
        /// becomes WARNING. The list is built only on the first call and the same list is returned
        /// afterwards, so strings added to DecorationStrs later are not picked up. An unknown name
        /// makes Enum.Parse throw.
        /// </summary>
        public List<Decoration> Decorations() {
            if (decorations == null) {
                decorations = new List<Decoration>();
                foreach (string s in DecorationStrs) {
                    decorations.Add((Decoration)Enum.Parse(typeof(Decoration), s, true));
                }
            }
            return decorations;
        }

        /// <summary>
        /// Returns the overlay image file name for a decoration, for example ERROR gives fail.png
        /// and LOCKED gives lock.png. AFTER_CURRENT, DISABLED and SKIP return null, so callers must
        /// handle a null name.
        /// </summary>
        public static string DecorationIcon(Decoration decoration) {
            switch (decoration) {
                case Decoration.AFTER_CURRENT:
                    return null;
                case Decoration.ANALYSIS_CASE_DISABLED:
                    return "analysis_case_disabled.png";
                case Decoration.ANALYSIS_CASE_DOF:
                    return "analysis_case_dof.png";
                case Decoration.ANALYSIS_CASE_SOLVE_FOR:
                    return "analysis_case_solve_for.png";
                case Decoration.COMPUTE:
                    return "compute_study.png";
                case Decoration.CONSTRAINT_GROUP:
                    return "constraint_group_overlay.png";
                case Decoration.CONTEXT_ADD:
                    return "add_overlay.png";
                case Decoration.CONTRIBUTES:
                    return "contributes.png";
                case Decoration.CURRENT:
                    return "current.png";
                case Decoration.CURRENT_NOT_BUILT:
                    return "current_notbuilt.png";
                case Decoration.DISABLED:
                    return null;
                case Decoration.DISABLED_TREE:
                    return "disable_overlay.png";
                case Decoration.EDITED:
                    return "edited.png";
                case Decoration.ENABLED_TREE:
                    return "enable_overlay.png";
                case Decoration.ERROR:
                    return "fail.png";
                case Decoration.FALLBACK:
                    return "fallback_overlay.png";
                case Decoration.HARMONIC_PERTURBATION:
                    return "harmonic_perturbation.png";
                case Decoration.LOAD_GROUP:
                    return "load_group_overlay.png";
                case Decoration.LOCKED:
                    return "lock.png";
                case Decoration.NEEDS_REBUILD:
                    return "needs_rebuild.png";
                case Decoration.OVERRIDDEN:
                    return "overridden.png";
                case Decoration.OVERRIDES:
                    return "overrides.png";
                case Decoration.PHYSICS_DEFAULT:
                    return "phys_default_overlay.png";
                case Decoration.SKIP:
                case Decoration.UNDECORATED:
                    return null;
                case Decoration.USE_AS_SOURCE:
                    return "app_use_as_source_overlay.png";
                case Decoration.WARNING:
                    return "warning.png";
            }
            // Reached only for a value outside the listed members, such as an integer cast to
            // Decoration.
            throw new ArgumentException("Unknown decoration");
        }
    }
}
