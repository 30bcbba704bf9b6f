/*
 * Implements XML player instructions that click display table headers and drive the form editor of
 * the dialog held in the run context. Each run method reads its element's local name to pick a
 * variant and fetches namespace-qualified attributes through GetXMLXName. It converts those
 * attributes to integers, booleans or lists, throwing ArgumentException that names the instruction
 * for any missing or malformed value. All checks finish before an XDlg method is called, so a
 * rejected element makes no call on the dialog.
 */
using System;
using System.Xml.Linq;

using Rennetor.Util;

using IxteTia.Controls;
using IxteTia.XFiles;

namespace IxteTia.XFiles.XML {
    #region DisplayTableColumn

    /// <summary>
    /// Needs three attributes, tabletag, action and columnindex, and supports a single action,
    /// CLICKHEADER, which clicks a column header of the tagged table.
    /// </summary>
    internal class XMLPlayerDisplayTableColumn : XMLPlayerStatement
    {
        private enum ActionType
        {
            /// <summary> Clicks the indicated table header. </summary>
            CLICKHEADER = 0
        }

        /// <summary>
        /// Imitates table head click in a display table.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Get target display tag
            XAttribute tagAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("tabletag"));
            // An empty tabletag is rejected the same way as a missing one.
            if (tagAttr == null || tagAttr.Value.Length == 0)
            {
                throw new ArgumentException(
                    "Invalid 'DisplayTableColumn' instruction: Non-empty 'tabletag' attribute missing.");
            }
            string tag = tagAttr.Value;

            // Determine action type.
            XAttribute typeAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("action"));
            if (typeAttr == null)
            {
                throw new ArgumentException(
                    "Invalid 'DisplayTableColumn' instruction: Missing 'action' attribute.");
            }
            ActionType typeAction;
            try
            {
                // ignoreCase is true, so "clickheader" is accepted. Enum.Parse also accepts
                // numeric text: "0" gives CLICKHEADER, while "5" gives a value with no name that
                // reaches the default branch below.
                typeAction = (ActionType)Enum.Parse(typeof(ActionType), typeAttr.Value, true);
            }
            catch (Exception)
            {
                throw new ArgumentException(
                    "Invalid 'DisplayTableColumn' instruction: Invalid value of 'action' attribute in XML X-file: '" +
                    typeAttr.Value + "'.");
            }

            // Determine table column property.
            XAttribute propertyAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("columnindex"));
            if (propertyAttr == null)
            {
                throw new ArgumentException(
                    "Invalid 'DisplayTableColumn' instruction: Missing 'columnindex' attribute.");
            }
            int columnProperty = -1;
            try
            {
                // Base-10 conversion throws on non-digit text or values beyond Int32, and the
                // catch rethrows that as ArgumentException; e.g. "3" gives 3.
                columnProperty = Convert.ToInt32(propertyAttr.Value, 10);
            }
            catch (Exception)
            {
                throw new ArgumentException(
                    "Invalid 'DisplayTableColumn' instruction: Value of 'columnindex' attribute is not a number: " +
                    propertyAttr + ".");
            }
            // Zero and negative values are rejected here; e.g. "-1" converts but fails this check.
            if (columnProperty < 1)
            {
                throw new ArgumentException(
                    "Invalid 'DisplayTableColumn' instruction: Value of 'columnindex' attribute must be larger than 0.");
            }

            // Imitate action.
            switch (typeAction)
            {
                case ActionType.CLICKHEADER:
                    // We need a dialog context.
                    if (context.XDlg == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'DisplayTable click header' instruction: No dialog context.");
                    }
                    context.XDlg.clickDisplayTableColumnHeader(tag, columnProperty);
                    break;

                // Reached only by an action value that has no name in ActionType.
                default:
                    throw new ArgumentException("No support for 'DisplayTableColumnTableColumn' action '" +
                        typeAttr.Value + "'.");
            }
        }
    }

    #endregion

    #region FormEditorAltClick

    /// <summary>
    /// Needs only entitypath; the optional ctrl attribute chooses between the Alt click and the
    /// Ctrl+Alt click on the form editor entity.
    /// </summary>
    internal class XMLPlayerFormEditorAltClick : XMLPlayerStatement
    {
        /// <summary>
        /// Imitates a context click with the alt key down in the form editor.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Get the mandatory entity path attribute
            XAttribute entityPathAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("entitypath"));
            if (entityPathAttribute == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing 'entitypath' attribute.");
            }

            // Check the optional control key attribute
            XAttribute controlAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("ctrl"));
            // ctrl must be exactly "true": "True", "1" or a missing attribute all give a plain Alt
            // click. The entity path is passed as written, and an empty value is not rejected.
            if (controlAttribute != null && controlAttribute.Value == "true")
            {
                context.XDlg.formEditorCtrlAltClick(entityPathAttribute.Value);   
            }
            else
            {
                context.XDlg.formEditorAltClick(entityPathAttribute.Value);   
            }
        }
    }

    #endregion

    #region FormEditorFixedSize

    /// <summary>
    /// Handles FormEditorFixedRowHeight with attributes row and height, and
    /// FormEditorFixedColumnWidth with column and width, passing the row or column number and then
    /// the size to XDlg.
    /// </summary>
    internal class XMLPlayerFormEditorFixedSize : XMLPlayerStatement
    {
        /// <summary>
        /// Changes the form editor display row height or column width.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Translate the instructions into the keys in the XML attributes
            String addAttribute = null;
            String fixIntoAttribute = null;
            // The instruction name picks the attribute names; both switches act only on these two
            // names, so the same keys are read and the same call follows.
            switch (instruction)
            {
                case "FormEditorFixedRowHeight":
                    addAttribute = "row";
                    fixIntoAttribute = "height";
                    break;
                case "FormEditorFixedColumnWidth":
                    addAttribute = "column";
                    fixIntoAttribute = "width";
                    break;
            }

            // Get the mandatory 'row' or 'column' attribute.
            XAttribute addAttributes = element.Attribute(XMLPlayerStatement.GetXMLXName(addAttribute));
            if (addAttributes == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing '" + addAttribute + "' attribute.");
            }

            // Convert the 'row' or 'column' attribute to a number
            int fxAdd;
            // Int32.TryParse uses the current culture and accepts a sign and surrounding spaces
            // but rejects decimals and overflow, e.g. " 4 " gives 4 while "4.5" fails.
            if (!Int32.TryParse(addAttributes.Value, out fxAdd))
            {
                throw new ArgumentException(
                    "Malformed '" + instruction + "' instruction: Invalid '" + addAttribute + "' attribute '" +
                    addAttributes.Value + "'.");
            }

            // Get the mandatory 'height' or 'width' attribute.
            XAttribute fixIntoAttributes = element.Attribute(XMLPlayerStatement.GetXMLXName(fixIntoAttribute));
            if (fixIntoAttributes == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing '" + fixIntoAttribute + "' attribute.");
            }

            // Convert the 'height' or 'width' attribute to a number
            int fxFix;
            // The size goes through the same integer checks as the row or column number; no range
            // is enforced, so zero or negative values reach XDlg.
            if (!Int32.TryParse(fixIntoAttributes.Value, out fxFix))
            {
                throw new ArgumentException(
                    "Malformed '" + instruction + "' instruction: Invalid '" + fixIntoAttribute + "' attribute '" +
                    fixIntoAttributes.Value + "'.");
            }

            // Call the form editor control method based on the instruction
            switch (instruction)
            {
                case "FormEditorFixedRowHeight":
                    context.XDlg.formEditorFixedRowHeight(fxAdd, fxFix);
                    break;
                case "FormEditorFixedColumnWidth":
                    context.XDlg.formEditorFixedColumnWidth(fxAdd, fxFix);
                    break;
            }
        }
    }

    #endregion

    #region FormEditorGridSelect

    /// <summary>
    /// One class serves every grid selection instruction: rows, columns, cell pairs, the whole
    /// table and clearing. The local name picks the case; a name not listed has no default branch,
    /// so it does nothing.
    /// </summary>
    internal class XMLPlayerFormEditorGridSelect : XMLPlayerStatement
    {
        /// <summary>
        /// Changes the form editor display row/column grid selection.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Evaluate and execute based on the indicated statement
            switch (instruction)
            {
                // (Add) Select row
                case "FormEditorSelectGridRow":
                    // The plain variant calls the one-argument overload, while the Add and Remove
                    // variants pass true and false as a second argument.
                    XAttribute rowAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("row"));
                    if (rowAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridRow' instruction: Missing 'row' attribute.");
                    }
                    int fxRow;
                    if (!Int32.TryParse(rowAttribute.Value, out fxRow))
                    {
                        throw new ArgumentException(
                            "Malformed 'FormEditorSelectGridRow' instruction: Invalid 'row' attribute '" +
                            rowAttribute.Value + "'.");
                    }
                    context.XDlg.formEditorSelectGridRow(fxRow);
                    break;

                // (Add) Select row 
                case "FormEditorSelectGridRowAdd":
                    // Parses like the plain row case, but passes true; its error messages use the
                    // base name FormEditorSelectGridRow.
                    XAttribute rowAttributeAdd = element.Attribute(XMLPlayerStatement.GetXMLXName("row"));
                    if (rowAttributeAdd == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridRow' instruction: Missing 'row' attribute.");
                    }
                    int fxRowAdd;
                    if (!Int32.TryParse(rowAttributeAdd.Value, out fxRowAdd))
                    {
                        throw new ArgumentException(
                            "Malformed 'FormEditorSelectGridRow' instruction: Invalid 'row' attribute '" +
                            rowAttributeAdd.Value + "'.");
                    }
                    context.XDlg.formEditorSelectGridRow(fxRowAdd, true);
                    break;

                // (Remove) Select row
                case "FormEditorSelectGridRowRemove":
                    // Same parsing as the row cases, passing false as the second argument.
                    XAttribute rowAttributeRemove = element.Attribute(XMLPlayerStatement.GetXMLXName("row"));
                    if (rowAttributeRemove == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridRow' instruction: Missing 'row' attribute.");
                    }
                    int fxRowRemove;
                    if (!Int32.TryParse(rowAttributeRemove.Value, out fxRowRemove))
                    {
                        throw new ArgumentException(
                            "Malformed 'FormEditorSelectGridRow' instruction: Invalid 'row' attribute '" +
                            rowAttributeRemove.Value + "'.");
                    }
                    context.XDlg.formEditorSelectGridRow(fxRowRemove, false);
                    break;

                // (Add) Select column
                case "FormEditorSelectGridColumn":
                    // Column counterpart of the row cases: the plain variant uses the one-argument
                    // overload.
                    XAttribute columnAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("column"));
                    if (columnAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridColumn' instruction: Missing 'column' attribute.");
                    }
                    int fxColumn;
                    if (!Int32.TryParse(columnAttribute.Value, out fxColumn))
                    {
                        throw new ArgumentException(
                            "Malformed 'FormEditorSelectGridColumn' instruction: Invalid 'column' attribute '" +
                            columnAttribute.Value + "'.");
                    }
                    context.XDlg.formEditorSelectGridColumn(fxColumn);
                    break;

                // (Add) Select column
                case "FormEditorSelectGridColumnAdd":
                    // Passes true with the parsed column number; its error messages use the base
                    // name FormEditorSelectGridColumn.
                    XAttribute columnAttributeAdd = element.Attribute(XMLPlayerStatement.GetXMLXName("column"));
                    if (columnAttributeAdd == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridColumn' instruction: Missing 'column' attribute.");
                    }
                    int fxColumnAdd;
                    if (!Int32.TryParse(columnAttributeAdd.Value, out fxColumnAdd))
                    {
                        throw new ArgumentException(
                            "Malformed 'FormEditorSelectGridColumn' instruction: Invalid 'column' attribute '" +
                            columnAttributeAdd.Value + "'.");
                    }
                    context.XDlg.formEditorSelectGridColumn(fxColumnAdd, true);
                    break;

                // (Remove) Select column
                case "FormEditorSelectGridColumnRemove":
                    // Passes false with the parsed column number.
                    XAttribute columnAttributeRemove = element.Attribute(XMLPlayerStatement.GetXMLXName("column"));
                    if (columnAttributeRemove == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridColumn' instruction: Missing 'column' attribute.");
                    }
                    int fxColumnRemove;
                    if (!Int32.TryParse(columnAttributeRemove.Value, out fxColumnRemove))
                    {
                        throw new ArgumentException(
                            "Malformed 'FormEditorSelectGridColumn' instruction: Invalid 'column' attribute '" +
                            columnAttributeRemove.Value + "'.");
                    }
                    context.XDlg.formEditorSelectGridColumn(fxColumnRemove, false);
                    break;

                // (Add) Select cells
                case "FormEditorSelectGridCells":
                    XAttribute cellsAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("cells"));
                    if (cellsAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridCells' instruction: Missing 'cells' attribute.");
                    }

                    // The value of the attribute consists of an even number of integers, identifying pairs of
                    // cell indices, separted by commas: "1,3, ... , 10, 18"
                    String[] cellValues = cellsAttribute.Value.Split(new Char[] { ',' });

                    // Example: "1,3,10,18" splits into four values and passes the check. "1,3,10"
                    // fails, so does "1,3," with its empty third value, and an empty attribute
                    // fails as one empty value.
                    if ((cellValues.Length % 2) != 0)
                    {
                        throw new ArgumentException(
                            "Invalid 'FormEditorSelectGridCells' instruction: The 'cells' attribute value must be an even number of integers.");
                    }

                    // One two-element array per pair: "1,3,10,18" becomes {1,3} and {10,18}.
                    int[][] cells = new int[(cellValues.Length / 2)][];
                    for (int i = 0; i < cells.Length; i++)
                    {
                        cells[i] = new int[2];
                        // TryParse accepts spaces around a number, so "1, 3" parses; any
                        // non-integer piece throws with that piece quoted.
                        if (!Int32.TryParse(cellValues[2 * i], out cells[i][0]))
                        {
                            throw new ArgumentException(
                                "Malformed 'FormEditorSelectGridCells' instruction. Invalid value in 'cells' attribute: '" +
                                cellValues[2 * i] + "'.");
                        }
                        if (!Int32.TryParse(cellValues[2 * i + 1], out cells[i][1]))
                        {
                            throw new ArgumentException(
                                "Malformed 'FormEditorSelectGridCells' instruction. Invalid value in 'cells' attribute: '" +
                                cellValues[2 * i + 1] + "'.");
                        }
                    }

                    context.XDlg.formEditorSelectGridCells(cells);
                    break;

                // Select table
                case "FormEditorSelectGridTable":
                    // Selecting the whole table and clearing the selection read no attributes.
                    context.XDlg.formEditorSelectGridTable();
                    break;

                // Clear selection
                case "FormEditorClearGridSelection":
                    context.XDlg.formEditorClearGridSelection();
                    break;

                // Clear but keep column selection
                case "FormEditorClearKeepColSelection":
                    // KeepColSelection passes (false, true) and KeepRowSelection passes (true,
                    // false); the plain clear uses the parameterless overload.
                    context.XDlg.formEditorClearGridSelection(false, true);
                    break;

                // Clear but keep row selection
                case "FormEditorClearKeepRowSelection":
                    context.XDlg.formEditorClearGridSelection(true, false);
                    break;

            }
        }
    }

    #endregion

    #region FormEditorMargin

    /// <summary>
    /// Both instruction names read the same margin attribute; only the call made differs.
    /// </summary>
    internal class XMLPlayerFormEditorMargin : XMLPlayerStatement
    {
        /// <summary>
        /// Changes the form editor display overall horizontal or vertical margin.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Get the mandatory overall horizontal or vertical 'margin' attribute.
            XAttribute marginAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("margin"));
            if (marginAttribute == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing 'margin' attribute.");
            }

            // Convert the 'margin' attribute to a number
            int fxMargin;
            // No range check: "-5" parses to -5 and is passed on as is.
            if (!Int32.TryParse(marginAttribute.Value, out fxMargin))
            {
                throw new ArgumentException(
                    "Malformed '" + instruction + "' instruction: Invalid 'margin' attribute '" +
                    marginAttribute.Value + "'.");
            }

            // Call the form editor control method based on the instruction
            switch (instruction)
            {
                case "FormEditorHorizontalMargin":
                    context.XDlg.formEditorHorizontalMargin(fxMargin);
                    break;
                case "FormEditorVerticalMargin":
                    context.XDlg.formEditorVerticalMargin(fxMargin);
                    break;
            }
        }
    }

    #endregion

    #region FormEditorMoveWidget

    /// <summary>
    /// FormEditorMoveWidget reads left and top, FormEditorMoveToCell reads row and column; both
    /// pass the entity path and then the two numbers in that order.
    /// </summary>
    internal class XMLPlayerFormEditorMoveWidget : XMLPlayerStatement
    {
        /// <summary>
        /// Moves a form editor display widget.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Translate the instructions into the keys in the XML attributes
            String positionAttribute0 = null;
            String positionAttribute1 = null;
            // The two position keys come from the instruction name; the dispatch below uses the
            // same two names.
            switch (instruction)
            {
                case "FormEditorMoveWidget":
                    positionAttribute0 = "left";
                    positionAttribute1 = "top";
                    break;
                case "FormEditorMoveToCell":
                    positionAttribute0 = "row";
                    positionAttribute1 = "column";
                    break;
            }

            // Get the mandatory entity path attribute
            XAttribute entityPathAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("entitypath"));
            if (entityPathAttribute == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing 'entitypath' attribute.");
            }

            // Get the mandatory locale position attributes
            XAttribute locationAttribute0 = element.Attribute(XMLPlayerStatement.GetXMLXName(positionAttribute0));
            if (locationAttribute0 == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing '" + positionAttribute0 + "' attribute.");
            }
            int fxLocation0;
            // Same TryParse rules as elsewhere: a sign and surrounding spaces are accepted,
            // decimals and overflow are rejected.
            if (!Int32.TryParse(locationAttribute0.Value, out fxLocation0))
            {
                throw new ArgumentException(
                    "Malformed '" + instruction + "' instruction: Invalid '" + positionAttribute0 + "' attribute '" +
                    locationAttribute0.Value + "'.");
            }

            XAttribute locationAttribute1 = element.Attribute(XMLPlayerStatement.GetXMLXName(positionAttribute1));
            if (locationAttribute1 == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing '" + positionAttribute1 + "' attribute.");
            }
            int fxLocation1;
            // The second coordinate is checked the same way, and both must parse before the dialog
            // is called.
            if (!Int32.TryParse(locationAttribute1.Value, out fxLocation1))
            {
                throw new ArgumentException(
                    "Malformed '" + instruction + "' instruction: Invalid '" + positionAttribute1 + "' attribute '" +
                    locationAttribute1.Value + "'.");
            }

            // Call the form editor control method based on the instruction
            switch (instruction)
            {
                case "FormEditorMoveWidget":
                    context.XDlg.formEditorMoveWidget(entityPathAttribute.Value, fxLocation0, fxLocation1);
                    break;
                case "FormEditorMoveToCell":
                    context.XDlg.formEditorMoveToCell(entityPathAttribute.Value, fxLocation0, fxLocation1);
                    break;
            }
        }
    }

    #endregion

    #region FormEditorResize

    /// <summary>
    /// Handles four instruction names: the ResizeHeight and ResizeWidth variants share the delta
    /// attribute, while GridTableHeight and GridTableWidth read height or width.
    /// </summary>
    internal class XMLPlayerFormEditorResize : XMLPlayerStatement
    {
        /// <summary>
        /// Changes the form editor display/model trees horizontal/vertical partition.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Translate the instructions into the keys in the XML attributes
            String resizeAttribute = null;
            // The two resize names fall through to one key; each name still gets its own call
            // below.
            switch (instruction)
            {
                case "FormEditorResizeHeight":
                case "FormEditorResizeWidth":
                    resizeAttribute = "delta";
                    break;
                case "FormEditorGridTableHeight":
                    resizeAttribute = "height";
                    break;
                case "FormEditorGridTableWidth":
                    resizeAttribute = "width";
                    break;
            }

            // Get the mandatory resize attribute.
            XAttribute resizeAttributes = element.Attribute(XMLPlayerStatement.GetXMLXName(resizeAttribute));
            if (resizeAttributes == null)
            {
                throw new ArgumentException(
                    "Invalid '" + instruction + "' instruction: Missing '" + resizeAttribute + "' attribute.");
            }

            // Convert the resize attribute to a number
            int fxSize;
            // Negative values parse, e.g. delta "-20" gives -20 and is passed on unchanged.
            if (!Int32.TryParse(resizeAttributes.Value, out fxSize))
            {
                throw new ArgumentException(
                    "Malformed '" + instruction + "' instruction: Invalid '" + resizeAttribute + "' attribute '" +
                    resizeAttributes.Value + "'.");
            }

            // Call the form editor control method based on the instruction
            switch (instruction)
            {
                case "FormEditorResizeHeight":
                    context.XDlg.formEditorResizeHeight(fxSize);
                    break;
                case "FormEditorResizeWidth":
                    context.XDlg.formEditorResizeWidth(fxSize);
                    break;
                case "FormEditorGridTableHeight":
                    context.XDlg.formEditorGridTableHeight(fxSize);
                    break;
                case "FormEditorGridTableWidth":
                    context.XDlg.formEditorGridTableWidth(fxSize);
                    break;
            }
        }
    }

    #endregion

    #region FormEditorSelect

    /// <summary>
    /// FormEditorSelectWidget selects or deselects one widget by path, using two boolean flags.
    /// FormEditorSelectWidgets selects a comma-separated list of paths.
    /// </summary>
    internal class XMLPlayerFormEditorSelect : XMLPlayerStatement
    {
        /// <summary>
        /// Selects a form editor widget or explicitly Shift-selects in a continuous
        /// selection or explicitly Ctrl-selects in a discontinuous selection.
        /// </summary>
        /// <param name="element">XML element.</param>
        /// <param name="context">XML run context.</param>
        public override void run(XElement element, XMLPlayerContext context)
        {
            // Name of the instruction
            String instruction = element.Name.LocalName;

            // Evaluate and execute based on the indicated statement
            switch (instruction)
            {
                // Select a single widget
                case "FormEditorSelectWidget":

                    // Get the mandatory entity path attribute
                    // It could evaluate to the model root '/' in which case a model is required
                    XAttribute entityPathAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("entitypath"));
                    // Only presence is checked; an empty path is passed on.
                    if (entityPathAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid '" + instruction + "' instruction: Missing 'entitypath' attribute.");
                    }

                    // Get the mandatory selection or deselection attribute
                    XAttribute selectAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("select"));
                    if (selectAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid '" + instruction + "' instruction: Missing 'select' attribute.");
                    }
                    bool fSelect;
                    // Boolean.TryParse is case-insensitive and trims spaces, so "True" works while
                    // "1" or "yes" is rejected; this differs from the exact "true" test for ctrl
                    // in the Alt click.
                    if (!Boolean.TryParse(selectAttribute.Value, out fSelect))
                    {
                        throw new ArgumentException(
                            "Malformed '" + instruction + "' instruction: Invalid 'select' attribute '" +
                            selectAttribute.Value + "'.");
                    }

                    XAttribute clearAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("clear"));
                    // clear is mandatory as well, and goes through the same boolean parsing.
                    if (clearAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid '" + instruction + "' instruction: Missing 'clear' attribute.");
                    }
                    bool fClear;
                    if (!Boolean.TryParse(clearAttribute.Value, out fClear))
                    {
                        throw new ArgumentException(
                            "Malformed '" + instruction + "' instruction: Invalid 'clear' attribute '" +
                            clearAttribute.Value + "'.");
                    }

                    // Call the form editor control method
                    context.XDlg.formEditorSelectWidget(entityPathAttribute.Value, fSelect, fClear);
                    break;

                // Select several widgets
                case "FormEditorSelectWidgets":

                    // Get the mandatory entity path attribute. It could evaluate to the model root '/' in which
                    // case a model is required. The attribute contains a list of entity paths separated by comma:
                    // "/path,/path,/path"
                    var entityPathsAttribute = element.Attribute(XMLPlayerStatement.GetXMLXName("entitypaths"));
                    if (entityPathsAttribute == null)
                    {
                        throw new ArgumentException(
                            "Invalid '" + instruction + "' instruction: Missing 'entitypaths' attribute.");
                    }

                    // The split does not trim: "/a,/b" gives "/a" and "/b", "/a, /b" keeps a
                    // leading space on the second path, and an empty value gives one empty path.
                    context.XDlg.formEditorSelectWidgets(entityPathsAttribute.Value.Split(new Char[] { ',' }));
                    break;
            }
        }
    }

    #endregion
}
