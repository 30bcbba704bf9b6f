/*
 * Maps the statement names used in XML X-files to the Element enum and back. Each enum member
 * carries a TypeName attribute with its element name. GetElement parses a name into a member, and
 * the GetName extension reads the attribute back through reflection, using ForValue to find the
 * member's field. XMLXNameSpace is a public static field that starts empty and can be reassigned.
 */
using System;
using System.Linq;

namespace IxteTia.XFiles.XML
{
    /// <summary>
    /// Holds the exact mixed-case element name for one Element member.
    /// </summary>
    class TypeName : Attribute
    {
        internal TypeName(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public static class XMLX
    {
        /* All test DLLs must have a static member XMLXNameSpace, which is the namespace string as defined by
           its XML W3-file, which must agree with its XMLYNameSpace. */
        public static string XMLXNameSpace = "";

        /* Derived from XMLX.xsd. */
        public enum Element
        {
            /// <summary>
            /// Every identifier is its TypeName in upper case, which lets the case-insensitive
            /// GetElement accept element names as written, e.g. "FormSectionExpand" gives
            /// FORMSECTIONEXPAND. Members are numbered 0, 1, 2 and on in declaration order, so
            /// inserting one renumbers all that follow and changes what numeric strings parse to.
            /// </summary>
            [TypeName("Action")]                   ACTION,
            [TypeName("AutoAnswer")]               AUTOANSWER,
            [TypeName("Button")]                   BUTTON,
            [TypeName("CadClose")]                 CADCLOSE,
            [TypeName("Choice")]                   CHOICE,
            [TypeName("Comment")]                  COMMENT,
            [TypeName("Desktop")]                  DESKTOP,
            [TypeName("Dialog")]                   DIALOG,
            [TypeName("DisplayTableColumn")]       DISPLAYTABLECOLUMN,
            [TypeName("Editor")]                   EDITOR,
            [TypeName("FileChooser")]              FILECHOOSER,
            [TypeName("FormEditorSelectGridRow")]  FORMEDITORSELECTGRIDROW,
            [TypeName("FormEditorSelectGridRowAdd")]  FORMEDITORSELECTGRIDROWADD,
            [TypeName("FormEditorSelectGridRowRemove")]  FORMEDITORSELECTGRIDROWREMOVE,
            [TypeName("FormEditorSelectGridColumn")]  FORMEDITORSELECTGRIDCOLUMN,
            [TypeName("FormEditorSelectGridColumnAdd")]  FORMEDITORSELECTGRIDCOLUMNADD,
            [TypeName("FormEditorSelectGridColumnRemove")]  FORMEDITORSELECTGRIDCOLUMNREMOVE,
            [TypeName("FormEditorSelectGridCells")]  FORMEDITORSELECTGRIDCELLS,
            [TypeName("FormEditorSelectGridTable") ]  FORMEDITORSELECTGRIDTABLE,
            [TypeName("FormEditorClearGridSelection") ]  FORMEDITORCLEARGRIDSELECTION,
            [TypeName("FormEditorClearKeepColSelection")]  FORMEDITORCLEARKEEPCOLSELECTION,
            [TypeName("FormEditorClearKeepRowSelection")]  FORMEDITORCLEARKEEPROWSELECTION,
            [TypeName("FormEditorFixedRowHeight")]  FORMEDITORFIXEDROWHEIGHT,
            [TypeName("FormEditorFixedColumnWidth")]  FORMEDITORFIXEDCOLUMNWIDTH,
            [TypeName("FormEditorWidgetWidth")]  FORMEDITORWIDGETWIDTH,
            [TypeName("FormEditorWidgetHeight")]  FORMEDITORWIDGETHEIGHT,
            [TypeName("FormEditorGridTableHeight")]  FORMEDITORGRIDTABLEHEIGHT,
            [TypeName("FormEditorGridTableWidth")]  FORMEDITORGRIDTABLEWIDTH,
            [TypeName("FormEditorMoveToCell")]  FORMEDITORMOVETOCELL,
            [TypeName("FormEditorMoveWidget")]  FORMEDITORMOVEWIDGET,
            [TypeName("FormEditorResizeHeight")]  FORMEDITORRESIZEHEIGHT,
            [TypeName("FormEditorResizeWidth") ]  FORMEDITORRESIZEWIDTH,
            [TypeName("FormEditorSelectWidget") ]  FORMEDITORSELECTWIDGET,
            [TypeName("FormEditorSelectWidgets") ]  FORMEDITORSELECTWIDGETS,
            [TypeName("FormEditorAltClick") ]  FORMEDITORALTCLICK,
            [TypeName("FormEditorHorizontalMargin") ]  FORMEDITORHORIZONTALMARGIN,
            [TypeName("FormEditorVerticalMargin") ]  FORMEDITORVERTICALMARGIN,
            [TypeName("FormSectionCollapse")]      FORMSECTIONCOLLAPSE,
            [TypeName("FormSectionExpand")]        FORMSECTIONEXPAND,
            [TypeName("Hide")]                     HIDE,
            [TypeName("MethodEditorCode")]         METHODEDITORCODE,
            [TypeName("ModelTree")]                MODELTREE,
            [TypeName("ModelTreeClear")]           MODELTREECLEAR,
            [TypeName("ModelTreeCollapse")]        MODELTREECOLLAPSE,
            [TypeName("ModelTreeExpand")]          MODELTREEEXPAND,
            [TypeName("ModelTreeSelect")]          MODELTREESELECT,
            [TypeName("OpenModel")]                OPENMODEL,
            [TypeName("Option")]                   OPTION,
            [TypeName("RunTestMethod")]            RUNTESTMETHOD,
            [TypeName("SaveModelFile")]            SAVEMODELFILE,
            [TypeName("SaveModelHistory")]         SAVEMODELHISTORY,
            [TypeName("SaveModelThumbnail")]       SAVEMODELTHUMBNAIL,
            [TypeName("SaveImage")]                SAVEIMAGE,
            [TypeName("Select")]                   SELECT,
            [TypeName("Selection")]                SELECTION,
            [TypeName("Show")]                     SHOW,
            [TypeName("Skip")]                     SKIP,
            [TypeName("State")]                    STATE,
            [TypeName("Stop")]                     STOP,
            [TypeName("Tab")]                      TAB,
            [TypeName("Table")]                    TABLE,
            [TypeName("TableCellSetValue")]        TABLECELLSETVALUE,
            [TypeName("TableColumn")]              TABLECOLUMN,
            [TypeName("TableRow")]                 TABLEROW,
            [TypeName("Text")]                     TEXT,
            [TypeName("ToolbarContext")]           TOOLBARCONTEXT,
            [TypeName("Tree")]                     TREE,
            [TypeName("TreeClear")]                TREECLEAR,
            [TypeName("TreeCollapse")]             TREECOLLAPSE,
            [TypeName("TreeDelete")]               TREEDELETE,
            [TypeName("TreeExpand")]               TREEEXPAND,
            [TypeName("TreeSelect")]               TREESELECT,
            [TypeName("XFile")]                    XFILE,
            [TypeName("XInfo")]                    XINFO,
            /// <summary>
            /// UNDEFINED is an ordinary member; GetElement does not fall back to it for unknown
            /// names.
            /// </summary>
            [TypeName("Undefined")]                UNDEFINED,
        }

        /// <summary>
        /// Uses case-insensitive Enum.Parse, so an unknown name throws ArgumentException and the
        /// numeric string "3" yields CADCLOSE; the TypeName attributes play no part here.
        /// </summary>
        public static Element GetElement(string name) { return (Element)(Enum.Parse(typeof(Element), name, true)); }
        /// <summary>
        /// Example: Element.SAVEIMAGE.GetName() returns "SaveImage". For a value with no member,
        /// such as (Element)500, Enum.GetName returns null and the field lookup throws
        /// ArgumentNullException.
        /// </summary>
        public static string GetName(this Element elem) 
        { return ((TypeName)Attribute.GetCustomAttribute(ForValue(elem), typeof(TypeName))).Name; }

        /// <summary>
        /// Finds the public static field that backs the enum member, which is where its TypeName
        /// attribute is attached.
        /// </summary>
        static System.Reflection.MemberInfo ForValue(Element elem) {
            return typeof(Element).GetField(Enum.GetName(typeof(Element), elem));
        }
    }
}
