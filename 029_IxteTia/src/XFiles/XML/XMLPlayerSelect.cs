/*
 * Plays 'Select', 'Hide' and 'Show' instructions, and their nested 'Selection' elements, from an
 * XML X-file. For a parent element, run parses the selection type, the entity dimension and the
 * 'confirmed' flag. It then acts at once for OBJECT names and GEOMENTITY indices, or, for
 * OBJECTENTITY, starts a fresh list in the static entitySelections. Each child 'Selection' run
 * afterwards appends one object-plus-entities array to that list, and the parent's onClose sends
 * the gathered list in one call. The expected order is parent run, child runs, then parent
 * onClose; the static type and list let the children see the parent's settings.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Rennetor.Util;

    //-----------------------
    // Select or unselect
    //-----------------------

    class XMLPlayerSelect : XMLPlayerStatement {
        /// <summary>
        /// Matched case-insensitively against the 'type' attribute; e.g. type="objectEntity" gives
        /// OBJECTENTITY.
        /// </summary>
        enum SelectionType { GEOMENTITY, OBJECT, OBJECTENTITY };

        // Default value
        static SelectionType DEFAULT_SELECTION_TYPE = SelectionType.GEOMENTITY;
        /// <summary>
        /// This is the upper bound for 'dim', so CheckDimAttribute accepts 0 to 3 inclusive.
        /// </summary>
        static int MAX_EDIM = 3;

        public override void run(XElement element, XMLPlayerContext context) {
            // Records which element kind this call handles. onClose reads it back so that it skips
            // 'Selection' elements.
            this.xmlxElement = XMLX.GetElement(element.Name.LocalName);

            switch (xmlxElement) {
                case XMLX.Element.HIDE:
                case XMLX.Element.SELECT:
                case XMLX.Element.SHOW:
                    XAttribute typeAttr = element.Attribute(GetXMLXName("type"));
                    XAttribute dim = element.Attribute(GetXMLXName("dim"));
                    XAttribute selection = element.Attribute(GetXMLXName("selection"));
                    XAttribute confirmedAttr = element.Attribute(GetXMLXName("confirmed"));

                    if (typeAttr == null) {
                        // type is static, so the value set here is also what later 'Selection'
                        // children and onClose branch on.
                        type = DEFAULT_SELECTION_TYPE;
                    }
                    else {
                        try {
                            type = (SelectionType)Enum.Parse(typeof(SelectionType), typeAttr.Value, true);
                        }
                        catch (ArgumentException) {
                            throw new ArgumentException("Invalid 'Select' instruction: Undefined selection type in XML X-file: '" +
                                typeAttr + "'.");
                        }
                    }
                    // OBJECT selections ignore 'dim' and leave eDim unchanged. For the entity
                    // types, a missing 'dim' becomes -1, which CheckDimAttribute then rejects, so
                    // 'dim' is in effect required there.
                    if (type != SelectionType.OBJECT) {
                        if (dim != null) {
                            try {
                                eDim = Convert.ToInt32(dim.Value, 10);
                            }
                            catch (Exception) {
                                throw new ArgumentException("Invalid 'Select' instruction: Non-integer value for 'dim' attribute: '" +
                                    dim + "'.");
                            }
                        }
                        else {
                            eDim = -1;
                        }
                    }

                    hasConfirmedAttr = confirmedAttr != null;
                    if (hasConfirmedAttr) {
                        // Any value other than "false" in any letter case counts as confirmed,
                        // including an empty string.
                        confirmed = !confirmedAttr.Value.ToLowerInvariant().Equals("false");
                    }

                    switch (type) {
                        case SelectionType.OBJECT:
                            switch (xmlxElement) {
                                case XMLX.Element.SELECT:
                                    // A 'Select' of objects with no 'selection' does nothing,
                                    // whereas 'Hide' and 'Show' below require the attribute.
                                    if (selection != null) {
                                        // Only an explicit confirmed="false" takes the unconfirmed
                                        // select call. An absent attribute or any other value goes
                                        // to confirm.
                                        if (hasConfirmedAttr && !confirmed) {
                                            x.select(selection.Value.Split(' '), false);
                                        }
                                        else {
                                            x.confirm(selection.Value.Split(' '));
                                        }
                                    }
                                    break;
                                case XMLX.Element.HIDE:
                                    if (selection == null) {
                                        throw new ArgumentException("Invalid 'Select' instruction: No 'selection' attribute defined.");
                                    }
                                    x.hide(selection.Value.Split(' '));
                                    break;

                                case XMLX.Element.SHOW:
                                    if (selection == null) {
                                        throw new ArgumentException("Invalid 'Select' instruction: No 'selection' attribute defined.");
                                    }
                                    x.show(selection.Value.Split(' '));
                                    break;
                            }

                            break;
                        case SelectionType.OBJECTENTITY:
                            CheckDimAttribute(eDim);
                            // Starts a fresh list for the 'Selection' children; nothing is sent
                            // until onClose.
                            entitySelections = new List<String[]>();
                            break;
                        case SelectionType.GEOMENTITY:
                            CheckDimAttribute(eDim);

                            if (selection == null) {
                                throw new ArgumentException("Invalid 'Select' instruction: No 'selection' attribute defined.");
                            }

                            // E.g. selection="3 5 12" gives indices {3, 5, 12}. A doubled space
                            // yields an empty token, which fails to parse and is reported with its
                            // position i.
                            String[] split = selection.Value.Split(' ');
                            int[] values = new int[split.Length];

                            for (int i = 0; i < values.Length; i++) {
                                try {
                                    values[i] = Convert.ToInt32(split[i], 10);
                                }
                                catch (Exception) {
                                    throw new ArgumentException("Invalid 'Select' instruction: Non-integer value in element " +
                                        i + " of 'selection' attribute value: '" + split[i] + "'.");
                                }

                                // Zero is allowed; only negative indices are rejected.
                                if (values[i] < 0) {
                                    throw new ArgumentException("Invalid 'Select' instruction: Negative entity index in element " +
                                        i + " of 'selection' attribute value: '" + split[i] + "'.");
                                }
                            }

                            switch (xmlxElement) {
                                case XMLX.Element.SELECT:
                                    if (hasConfirmedAttr && !confirmed) {
                                        x.select(eDim, values, false);
                                    }
                                    else {
                                        x.confirm(eDim, values);
                                    }
                                    break;
                                case XMLX.Element.HIDE:
                                    x.hide(eDim, values);
                                    break;
                                case XMLX.Element.SHOW:
                                    x.show(eDim, values);
                                    break;
                            }

                            break;
                    }

                    break;
                case XMLX.Element.SELECTION:
                    // The parent's static type decides what a 'Selection' child does; a child only
                    // contributes data under OBJECTENTITY.
                    switch (type) {
                        case SelectionType.GEOMENTITY:
                        case SelectionType.OBJECT:
                            break;
                        case SelectionType.OBJECTENTITY:
                            XAttribute objectAttr = element.Attribute(GetXMLXName("object"));
                            if (objectAttr == null || objectAttr.Value.Length == 0) {
                                throw new ArgumentException("Invalid 'Selection' instruction: Non-empty 'object' attribute value required.");
                            }

                            XAttribute entitiesAttr = element.Attribute(GetXMLXName("entities"));
                            // A missing 'entities' attribute is treated as empty text, which
                            // splits into a single empty string.
                            String entities = entitiesAttr == null ? "" : entitiesAttr.Value;

                            // Builds [object, entity...] with Union, which drops repeats.
                            // object="A" entities="e1 e1 e2" gives {"A","e1","e2"}, and no
                            // 'entities' gives {"A",""}.
                            entitySelections.Add(new string[] { objectAttr.Value }.Union(entities.Split(' ')).ToArray());

                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Sends the OBJECTENTITY list collected from the children, using the eDim and confirmed
        /// flags that run set on this object. GEOMENTITY and OBJECT work was already done in run,
        /// and closing a 'Selection' element does nothing.
        /// </summary>
        public override void onClose(XElement element, XMLPlayerContext context) {

            if (this.xmlxElement != XMLX.Element.SELECTION) {
                switch (type) {
                    case SelectionType.GEOMENTITY:
                    case SelectionType.OBJECT:
                        break;
                    case SelectionType.OBJECTENTITY:
                        switch (xmlxElement) {
                            case XMLX.Element.SELECT:
                                if (hasConfirmedAttr && !confirmed) {
                                    x.select(eDim, entitySelections.ToArray(), false);
                                }
                                else {
                                    x.confirm(eDim, entitySelections.ToArray());
                                }
                                // Only 'Select' clears the list after use. For 'Hide' and 'Show'
                                // it stays until the next OBJECTENTITY parent replaces it.
                                entitySelections.Clear();
                                break;
                            case XMLX.Element.HIDE:
                                x.hide(eDim, entitySelections.ToArray());
                                break;
                            case XMLX.Element.SHOW:
                                x.show(eDim, entitySelections.ToArray());
                                break;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Throws unless eDim lies in [0, MAX_EDIM]; e.g. dim="4" fails with allowed range [0, 3].
        /// </summary>
        private void CheckDimAttribute(int eDim) {
            if (eDim < 0 || eDim > MAX_EDIM) {
                throw new ArgumentException("Invalid 'Select' instruction: 'dim' attribute value out of range: " +
                    eDim + " (allowed range: [0, " + MAX_EDIM + "]).");
            }
        }

        private XMLX.Element xmlxElement;
        /// <summary>
        /// It is static, so it is shared by every instance and carries the parent's type to the
        /// 'Selection' children.
        /// </summary>
        static SelectionType type;
        private int eDim;
        /// <summary>
        /// It only matters together with hasConfirmedAttr, which every test checks first.
        /// </summary>
        private bool confirmed = true;
        private bool hasConfirmedAttr;

        // Used by SELECTION

        static List<String[]> entitySelections;
    }
}
