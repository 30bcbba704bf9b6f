/*
 * View and dialog data: container and tag, text, icon, toolbar with a toolbar stack, panel and
 * editor content, blocking and dialog options, and a show operation kept as text. The constructor
 * sets Operation to empty, turns blocking close on and sets the dialog size to -1.
 * GetShowViewOperation therefore returns SHOW until an operation name is given.
 */
using System;
using System.Collections.Generic;
using Rennetor.Util;

namespace Rennetor.NData {
    public class NView {
        public string ViewContainer { get; set; }
        public string ViewTag { get; set; }
        public string ExtraViewTag { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public bool HorizontallyScrollable { get; set; }
        public bool VerticallyScrollable { get; set; }
        public NMenu ToolBar { get; set; }
        public List<string> ToolBarStack { get; protected set; }
        public NBreadcrumbHeader BreadcrumbHeader { get; set; }
        public NFormEditor FormEditor { get; set; }
        public NGridPanel Panel { get; set; }
        public string Operation { get; set; }
        public string BlockingMethodStr { get; set; }
        public bool BlockingClose { get; set; }
        public bool DisableCloseWhileBlocked { get; set; }
        public bool OnlyRefreshToolBar { get; set; }
        public bool ShowAsWindow { get; set; }
        public bool FakeModal { get; set; }
        public bool Documentation { get; set; }
        public bool ResizableDialog { get; set; }
        public int DialogWidth { get; set; }
        public int DialogHeight { get; set; }
        public string TargetAxis { get; set; }
        public string DefaultButton { get; set; }
        public string CancelButton { get; set; }
        public bool BelongsToDesktop { get; set; }
        public string DialogStyleTag { get; set; }
        public string DialogDefaultFocusedWidget { get; set; }
        public bool RunPostShow { get; set; }

        public NView() {
            ToolBarStack = new List<String>();
            Operation = "";
            BlockingClose = true;
            DialogHeight = -1;
            DialogWidth = -1;
        }

        /// <summary>
        /// An empty Operation yields SHOW. Otherwise the text is parsed, ignoring case, as a
        /// ViewUtil.ShowViewOperation member name, and unknown text throws. Operation must not be
        /// null, because its Length is read first.
        /// </summary>
        public ViewUtil.ShowViewOperation GetShowViewOperation() {
            if (Operation.Length <= 0) {
                return ViewUtil.ShowViewOperation.SHOW;
            } else {
                return (ViewUtil.ShowViewOperation) Enum.Parse(typeof(ViewUtil.ShowViewOperation), Operation, true);
            }
        }
    }
}
