/*
 * A Windows Forms dialog that edits named selections by turning each button, menu item, list click
 * and key press into a call on the SelectionUI passed to its constructor. SelectionUI does the
 * actual work and fills the two lists. The upper list holds selection names and allows several to
 * be picked. The lower list holds the entities of the picked selection, which a left click on the
 * upper list asks SelectionUI to load. Five toggle-style check boxes and a matching submenu keep
 * at most one geometry filter active, and clearing one falls back to the All filter. Changes are
 * committed to the document only when the form closes after Done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LLutil;
using Rennetor.CadInterface.Selections;
using Rennetor.CadInterface.UserControls;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Rennetor.CadInterface.UserControls
{
    /// <summary>
    /// Every handler reads names from the list boxes as strings, so both lists must hold string
    /// items; a foreach over a non-string item throws InvalidCastException.
    /// </summary>
    public class SelectionDialog : Form
    {
        public Dictionary<string, int> m_SelectionItem = new Dictionary<string, int>();

        /// <summary>
        /// Starts true and only done_Click clears it, so closing the form by any other route skips
        /// the commit in SelectionDialog_FormClosed.
        /// </summary>
        bool isCanceled = true;

        /// <summary>
        /// Receives every user action; it is set once in the constructor and never replaced, so
        /// each handler assumes it is non-null.
        /// </summary>
        SelectionUI selectionUI;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button done;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox autoGenerateMaterialSelectionsChkBox;
        private System.Windows.Forms.CheckBox saveSelectionsChkBox;
        private System.Windows.Forms.ContextMenuStrip selectionContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem createSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearSelectionToolStripMenuItem;
        private System.Windows.Forms.ListBox selectionLstBox;
        private System.Windows.Forms.ListBox entityLstBox;
        private System.Windows.Forms.TextBox editSelectionTxtBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolStripMenuItem mergeSelectionToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip entityContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deleteEntityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearEntityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filterSelectionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem faceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem edgeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem vertexToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem allToolStripMenuItem;
        private System.Windows.Forms.CheckBox faceChkBox;
        private System.Windows.Forms.CheckBox edgeChkBox;
        private System.Windows.Forms.CheckBox vertexChkBox;
        private System.Windows.Forms.CheckBox domainChkBox;
        private System.Windows.Forms.CheckBox objectChkbox;
        private System.Windows.Forms.Button createSelectionBtn;
        private System.Windows.Forms.Button deleteSelectionBtn;
        private System.Windows.Forms.Button clearSelectionBtn;
        private System.Windows.Forms.Button mergeSelectionBtn;
        private System.Windows.Forms.Button deleteEntityBtn;
        private System.Windows.Forms.Button clearEntityBtn;
        private System.Windows.Forms.ToolStripMenuItem objectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem domainToolStripMenuItem;
        private System.Windows.Forms.ToolTip objectSelectionFilterTP;
        private System.Windows.Forms.ToolTip bodySelectionFilterTP;
        private System.Windows.Forms.ToolTip faceSelectionFilterTP;
        private System.Windows.Forms.ToolTip edgeSelectionFilterTP;
        private System.Windows.Forms.ToolTip vertexSelectionFilterTP;
        private System.Windows.Forms.ToolTip newSelectionTP;
        private System.Windows.Forms.ToolTip deleteSelectionTP;
        private System.Windows.Forms.ToolTip clearSelectionsTP;
        private System.Windows.Forms.ToolTip mergeSelectionsTP;
        private System.Windows.Forms.ToolTip deleteEntityTP;
        private System.Windows.Forms.ToolTip clearEntitiesTP;

        public SelectionDialog(SelectionUI selectionUI)
        {
            // InitializeComponent must run first, because LocalizeComponent writes to controls
            // that exist only after it; the localized strings then replace the designer's literal
            // texts and tooltips.
            InitializeComponent();
            LocalizeComponent();
            this.selectionUI = selectionUI;
        }
        /// <summary>
        /// Method for localized strings for the components
        /// </summary>
        private void LocalizeComponent()
        {
            this.Text = LocalizationHelper.LocalizeAndCapitalizeAll("RENNETOR_selections");
            done.Text = LocalizationHelper.Localize("Done");
            label1.Text = LocalizationHelper.Localize("Selections");
            label2.Text = LocalizationHelper.Localize("Entities");
            label3.Text = LocalizationHelper.Localize("Selection_name");
            deleteEntityToolStripMenuItem.Text = LocalizationHelper.Localize("Delete");
            clearEntityToolStripMenuItem.Text = LocalizationHelper.Localize("Clear");
            autoGenerateMaterialSelectionsChkBox.Text = LocalizationHelper.Localize("Auto-generate_selections_from_materials");
            saveSelectionsChkBox.Text = LocalizationHelper.Localize("Save_selections_in_Inventor_file");
            createSelectionToolStripMenuItem.Text = LocalizationHelper.Localize("Create");
            deleteSelectionToolStripMenuItem.Text = LocalizationHelper.Localize("Delete");
            clearSelectionToolStripMenuItem.Text = LocalizationHelper.Localize("Clear");
            mergeSelectionToolStripMenuItem.Text = LocalizationHelper.Localize("Merge");
            allToolStripMenuItem.Text = LocalizationHelper.Localize("All");
            domainToolStripMenuItem.Text = LocalizationHelper.Localize("Domain");
            objectToolStripMenuItem.Text = LocalizationHelper.Localize("Object");
            faceToolStripMenuItem.Text = LocalizationHelper.Localize("Face");
            edgeToolStripMenuItem.Text = LocalizationHelper.Localize("Edge");
            vertexToolStripMenuItem.Text = LocalizationHelper.Localize("Vertex");
            // SetToolTip on the same ToolTip and control replaces the English tip set in
            // InitializeComponent rather than adding a second one; each button has its own ToolTip
            // component.
            objectSelectionFilterTP.SetToolTip(objectChkbox, LocalizationHelper.LocalizeAndCapitalize("Filter_object_selections", false));
            bodySelectionFilterTP.SetToolTip(domainChkBox, LocalizationHelper.LocalizeAndCapitalize("Filter_body_selections", false));
            faceSelectionFilterTP.SetToolTip(faceChkBox, LocalizationHelper.LocalizeAndCapitalize("Filter_face_selections", false));
            edgeSelectionFilterTP.SetToolTip(edgeChkBox, LocalizationHelper.LocalizeAndCapitalize("Filter_edge_selections", false));
            vertexSelectionFilterTP.SetToolTip(vertexChkBox, LocalizationHelper.LocalizeAndCapitalize("Filter_vertex_selections", false));
            newSelectionTP.SetToolTip(createSelectionBtn, LocalizationHelper.LocalizeAndCapitalize("New_selection", false));
            deleteSelectionTP.SetToolTip(deleteSelectionBtn, LocalizationHelper.LocalizeAndCapitalize("Delete_selection", false));
            clearSelectionsTP.SetToolTip(clearSelectionBtn, LocalizationHelper.LocalizeAndCapitalize("Clear_selections", false));
            mergeSelectionsTP.SetToolTip(mergeSelectionBtn, LocalizationHelper.LocalizeAndCapitalize("Merge_selections", false));
            deleteEntityTP.SetToolTip(deleteEntityBtn, LocalizationHelper.LocalizeAndCapitalize("Delete_entity", false));
            clearEntitiesTP.SetToolTip(clearEntityBtn, LocalizationHelper.LocalizeAndCapitalize("Clear_entities", false));
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private void SelectionDialog_Load(object sender, EventArgs e)
        {
            Bitmap bmp = null;

            // The icon comes from an embedded resource; if the resource is absent,
            // GetManifestResourceStream returns null and the form keeps its default icon.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rennetor.CadInterface.Images.rennetor_small.png"))
            {
                if (stream != null)
                {
                    bmp = new Bitmap(stream);
                    IntPtr hIcon = bmp.GetHicon();
                    using (Icon icon = Icon.FromHandle(hIcon))
                    {
                        this.Icon = (Icon)icon.Clone();
                    }
                    DestroyIcon(hIcon);
                }
            }

            // The bitmap is needed only to obtain the icon handle, so it is disposed once the icon
            // has been built from it.
            if (bmp != null)
            {
                bmp.Dispose();
                bmp = null;
            }
        }

        /// <summary>
        /// These accessors hand the list boxes, check boxes and name box to code outside the form,
        /// so that code can fill the lists and read the options directly.
        /// </summary>
        public ListBox EntityWindow
        {
            get { return entityLstBox; }
        }

        public ListBox SelectionWindow
        {
            get { return selectionLstBox; }
        }

        public CheckBox SaveSelectionListCheckBox
        {
            get { return saveSelectionsChkBox; }
        }

        public CheckBox GenerateMaterialSelectionsCheckBox
        {
            get { return autoGenerateMaterialSelectionsChkBox; }
        }

        public TextBox SelectionNameTextBox
        {
            get { return editSelectionTxtBox; }
        }

        /// <summary>
        /// The selected names are copied into a new list, so the argument no longer depends on
        /// SelectedItems, which changes whenever the list box is edited. The name of the merged
        /// selection comes from the name box. Unlike the merge button, this handler sends any count
        /// and relies on the context menu hiding Merge when fewer than two selections are picked.
        /// </summary>
        private void mergeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<string> selections = new List<string>();

            foreach (string sel in selectionLstBox.SelectedItems)
            {
                selections.Add(sel);
            }

            selectionUI.MergeSelections(selections, editSelectionTxtBox.Text);
        }

        /// <summary>
        /// The entity list keeps the default single-selection mode, so this list has at most one
        /// name. The owning selection is the first selected item of the upper list, or null when
        /// none is selected.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<string> deleteEntities = new List<string>();

            foreach (string ent in entityLstBox.SelectedItems)
            {
                deleteEntities.Add(ent);
            }

            selectionUI.DeleteEntity(deleteEntities, (string)selectionLstBox.SelectedItem);
        }

        /// <summary>
        /// Clears the entities of the first selected selection; null is passed when nothing is
        /// selected.
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            selectionUI.ClearEntityList((string)selectionLstBox.SelectedItem);
        }

        /// <summary>
        /// Runs on every close: the highlight and the interaction always end, while the dirty mark,
        /// both option flags and the commit happen only after Done. The commit comes last so it
        /// sees the flag values read from the check boxes at that moment.
        /// </summary>
        private void SelectionDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            selectionUI.ClearHighlightSet();
            selectionUI.TerminateInteraction();

            if (!isCanceled)
            {
                selectionUI.SetDocumentDirty();
                selectionUI.SetGenerateMaterialSelectionsFlag(autoGenerateMaterialSelectionsChkBox.Checked);
                selectionUI.SetSaveSelectionListInInvFileFlag(saveSelectionsChkBox.Checked);
                selectionUI.CommitChangesToDocumentDictionary();
            }
        }

        /// <summary>
        /// The Done button also carries DialogResult.Cancel; the flag, not the dialog result,
        /// decides whether changes are committed.
        /// </summary>
        private void done_Click(object sender, EventArgs e)
        {
            isCanceled = false;
            this.Close();
        }

        /// <summary>
        /// This menu item mirrors the face toggle button. It presses that button, releases the
        /// other four, and calls Update before the filter call so the new button state is drawn
        /// before SelectionUI does its work. The object, domain, edge and vertex submenu handlers
        /// follow the same pattern for their own filter.
        /// </summary>
        private void faceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            faceChkBox.CheckState = CheckState.Checked;
            faceChkBox.Focus();

            edgeChkBox.CheckState = CheckState.Unchecked;
            vertexChkBox.CheckState = CheckState.Unchecked;
            domainChkBox.CheckState = CheckState.Unchecked;
            objectChkbox.CheckState = CheckState.Unchecked;

            this.Update();

            selectionUI.FaceFilterSelections();
        }

        private void edgeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            faceChkBox.CheckState = CheckState.Unchecked;
            edgeChkBox.CheckState = CheckState.Checked;
            edgeChkBox.Focus();
            vertexChkBox.CheckState = CheckState.Unchecked;
            domainChkBox.CheckState = CheckState.Unchecked;
            objectChkbox.CheckState = CheckState.Unchecked;

            this.Update();

            selectionUI.EdgeFilterSelections();
        }

        private void vertexToolStripMenuItem_Click(object sender, EventArgs e)
        {
            faceChkBox.CheckState = CheckState.Unchecked;
            edgeChkBox.CheckState = CheckState.Unchecked;
            vertexChkBox.CheckState = CheckState.Checked;
            vertexChkBox.Focus();
            domainChkBox.CheckState = CheckState.Unchecked;
            objectChkbox.CheckState = CheckState.Unchecked;

            this.Update();

            selectionUI.VertexFilterSelections();
        }

        /// <summary>
        /// All releases every toggle and moves focus to the selection list, so no filter button is
        /// left looking active.
        /// </summary>
        private void allToolStripMenuItem_Click(object sender, EventArgs e)
        {
            faceChkBox.CheckState = CheckState.Unchecked;
            edgeChkBox.CheckState = CheckState.Unchecked;
            vertexChkBox.CheckState = CheckState.Unchecked;
            selectionLstBox.Focus();
            domainChkBox.CheckState = CheckState.Unchecked;
            objectChkbox.CheckState = CheckState.Unchecked;

            this.Update();

            selectionUI.AllFilterSelections();
        }

        private void objectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            faceChkBox.CheckState = CheckState.Unchecked;
            edgeChkBox.CheckState = CheckState.Unchecked;
            vertexChkBox.CheckState = CheckState.Unchecked;
            domainChkBox.CheckState = CheckState.Unchecked;
            objectChkbox.CheckState = CheckState.Checked;
            objectChkbox.Focus();

            this.Update();

            selectionUI.ObjectFilterSelections();
        }

        private void domainToolStripMenuItem_Click(object sender, EventArgs e)
        {
            faceChkBox.CheckState = CheckState.Unchecked;
            edgeChkBox.CheckState = CheckState.Unchecked;
            vertexChkBox.CheckState = CheckState.Unchecked;
            domainChkBox.CheckState = CheckState.Checked;
            domainChkBox.Focus();
            objectChkbox.CheckState = CheckState.Unchecked;

            this.Update();

            selectionUI.DomainFilterSelections();
        }
        /// <summary>
        /// The Click event fires after the box has toggled itself, so Checked already holds the new
        /// state. Pressing the box applies the object filter and releases the others; setting
        /// Checked in code raises no Click, so these writes do not re-enter the other handlers.
        /// Releasing the box returns to the All filter. The four handlers below behave the same way
        /// for their own filter.
        /// </summary>
        private void objectChkbox_Click(object sender, EventArgs e)
        {
            if (objectChkbox.Checked)
            {
                selectionUI.ObjectFilterSelections();
                faceChkBox.Checked = false;
                edgeChkBox.Checked = false;
                vertexChkBox.Checked = false;
                domainChkBox.Checked = false;
            }
            else
            {
                selectionLstBox.Focus();
                selectionUI.AllFilterSelections();
            }
        }

        private void domainChkBox_Click(object sender, EventArgs e)
        {
            if (domainChkBox.Checked)
            {
                selectionUI.DomainFilterSelections();
                faceChkBox.Checked = false;
                edgeChkBox.Checked = false;
                vertexChkBox.Checked = false;
                objectChkbox.Checked = false;
            }
            else
            {
                selectionLstBox.Focus();
                selectionUI.AllFilterSelections();
            }
        }

        private void faceChkBox_Click(object sender, EventArgs e)
        {
            if (faceChkBox.Checked)
            {
                selectionUI.FaceFilterSelections();
                edgeChkBox.Checked = false;
                vertexChkBox.Checked = false;
                domainChkBox.Checked = false;
                objectChkbox.Checked = false;
            }
            else
            {
                selectionLstBox.Focus();
                selectionUI.AllFilterSelections();
            }
        }

        private void edgeChkBox_Click(object sender, EventArgs e)
        {
            if (edgeChkBox.Checked)
            {
                selectionUI.EdgeFilterSelections();
                faceChkBox.Checked = false;
                vertexChkBox.Checked = false;
                domainChkBox.Checked = false;
                objectChkbox.Checked = false;
            }
            else
            {
                selectionLstBox.Focus();
                selectionUI.AllFilterSelections();
            }
        }

        private void vertexChkBox_Click(object sender, EventArgs e)
        {
            if (vertexChkBox.Checked)
            {
                selectionUI.VertexFilterSelections();
                faceChkBox.Checked = false;
                edgeChkBox.Checked = false;
                domainChkBox.Checked = false;
                objectChkbox.Checked = false;
            }
            else
            {
                selectionLstBox.Focus();
                selectionUI.AllFilterSelections();
            }
        }

        /// <summary>
        /// The typed name is used only when it is non-empty and not already listed; otherwise
        /// SelectionUI is asked for a new name and receives the current names. List.Contains
        /// compares case-sensitively: with "Sel1" listed, typing "Sel1" leads to
        /// CreateNewSelectionName, while typing "sel1" creates a selection named "sel1".
        /// </summary>
        private void createSelectionBtn_Click(object sender, EventArgs e)
        {
            List<string> names = new List<string>();

            if (selectionLstBox.Items != null)
            {
                foreach (string n in selectionLstBox.Items)
                {
                    names.Add(n);
                }
            }

            if (editSelectionTxtBox.Text != "")
            {
                bool selectionExists = names.Contains(editSelectionTxtBox.Text);

                if (!selectionExists)
                {
                    selectionUI.CreateSelection(editSelectionTxtBox.Text);
                }
                else
                {
                    selectionUI.CreateNewSelectionName(names);
                }
            }
            else
            {
                selectionUI.CreateNewSelectionName(names);
            }
        }

        /// <summary>
        /// All selected selections are deleted in one call; with none selected, an empty list is
        /// sent.
        /// </summary>
        private void deleteSelectionBtn_Click(object sender, EventArgs e)
        {
            List<string> deleteSelections = new List<string>();

            foreach (string selection in selectionLstBox.SelectedItems)
            {
                deleteSelections.Add(selection);
            }

            selectionUI.DeleteSelection(deleteSelections);
        }

        /// <summary>
        /// Clears the whole selection list, whatever is selected.
        /// </summary>
        private void clearSelectionBtn_Click(object sender, EventArgs e)
        {
            selectionUI.ClearSelectionsList();
        }

        private void mergeSelectionBtn_Click(object sender, EventArgs e)
        {
            List<string> selections = new List<string>();

            foreach (string sel in selectionLstBox.SelectedItems)
            {
                selections.Add(sel);
            }

            // Merging needs at least two sources, so zero or one selected name does nothing here.
            if (selections.Count > 1)
            {
                selectionUI.MergeSelections(selections, editSelectionTxtBox.Text);
            }
        }

        /// <summary>
        /// Same as the entity context-menu Delete: at most one entity, because the entity list is
        /// single-selection, is removed from the first selected selection.
        /// </summary>
        private void deleteEntityBtn_Click(object sender, EventArgs e)
        {
            List<string> deleteEntities = new List<string>();

            foreach (string ent in entityLstBox.SelectedItems)
            {
                deleteEntities.Add(ent);
            }

            selectionUI.DeleteEntity(deleteEntities, (string)selectionLstBox.SelectedItem);
        }

        /// <summary>
        /// Only the selection name reaches ClearEntityList, so every entity of the first selected
        /// selection is cleared, whatever is selected in the entity list.
        /// </summary>
        private void clearEntityBtn_Click(object sender, EventArgs e)
        {
            List<string> selections = new List<string>();

            foreach (string sel in entityLstBox.SelectedItems)
            {
                selections.Add(sel);
            }

            selectionUI.ClearEntityList((string)selectionLstBox.SelectedItem);
        }

        /// <summary>
        /// ListBox.Text returns the text of the first selected item and is empty when nothing is
        /// selected, in which case the load is skipped. The list box itself is passed as sender,
        /// with an empty string and null as the other two arguments.
        /// </summary>
        private void selectionLstBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ListBox temp = sender as ListBox;

                if (temp.Text != "")
                {
                    selectionUI.PopulateEntityWindow(sender, "", null);
                }
            }
        }

        /// <summary>
        /// Highlights the entity whose name is the selected item's text, and skips the call when
        /// the list has no selected item.
        /// </summary>
        private void entityLstBox_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ListBox temp = sender as ListBox;

                if (temp.Text != "")
                {
                    selectionUI.HighLightEntity(temp.Text);
                }
            }
        }

        /// <summary>
        /// Enter renames only when exactly one selection is picked: the new name comes from the
        /// name box and the old name from that item. Other keys, and Enter with several selections
        /// picked, are ignored.
        /// </summary>
        private void editSelectionTxtBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && selectionLstBox.SelectedItems.Count == 1)
            {
                selectionUI.UpdateSelectionName(editSelectionTxtBox.Text, (string)selectionLstBox.SelectedItem);
            }
        }

        /// <summary>
        /// Unlike the create button, this sends the typed name as it is, without comparing it with
        /// the listed names, and does nothing when the box is empty.
        /// </summary>
        private void createSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (editSelectionTxtBox.Text != "")
            {
                selectionUI.CreateSelection(editSelectionTxtBox.Text);
            }
        }

        /// <summary>
        /// Same as the delete button: every selected selection goes into one list and one call.
        /// </summary>
        private void deleteSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<string> deleteSelections = new List<string>();

            foreach (string selection in selectionLstBox.SelectedItems)
            {
                deleteSelections.Add(selection);
            }

            selectionUI.DeleteSelection(deleteSelections);
        }

        private void clearSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            selectionUI.ClearSelectionsList();
        }

        /// <summary>
        /// Item indices follow the AddRange order in InitializeComponent, where 2 is Clear and 3 is
        /// Merge, so reordering the menu there changes which items these lines hide. With fewer
        /// than two selections picked, Merge is hidden and disabled; with two or more, Clear and
        /// Merge are both shown and enabled. The strip is shown at offset (120, 0) from the
        /// selection list's top-left corner.
        /// </summary>
        private void selectionContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            this.selectionContextMenuStrip.Enabled = true;
            this.selectionContextMenuStrip.Show(selectionLstBox, 120, 0);

            if (selectionLstBox.SelectedItems.Count < 2)
            {
                selectionContextMenuStrip.Items[3].Enabled = false;
                selectionContextMenuStrip.Items[3].Visible = false;
            }
            else if (selectionLstBox.SelectedItems.Count == 0)
            {
                selectionContextMenuStrip.Items[2].Enabled = false;
                selectionContextMenuStrip.Items[2].Visible = false;
            }
            else
            {
                selectionContextMenuStrip.Items[3].Enabled = true;
                selectionContextMenuStrip.Items[3].Visible = true;
                selectionContextMenuStrip.Items[2].Enabled = true;
                selectionContextMenuStrip.Items[2].Visible = true;
            }
        }

        /// <summary>
        /// Indices 0 and 1 are Delete and Clear, from the AddRange order. Both are shown only when
        /// at least one entity is selected, and are hidden and disabled otherwise.
        /// </summary>
        private void entityContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            this.entityContextMenuStrip.Enabled = true;
            this.entityContextMenuStrip.Show(entityLstBox, 120, 0);

            if (entityLstBox.SelectedItems.Count >= 1)
            {
                entityContextMenuStrip.Items[0].Enabled = true;
                entityContextMenuStrip.Items[0].Visible = true;
                entityContextMenuStrip.Items[1].Enabled = true;
                entityContextMenuStrip.Items[1].Visible = true;
            }
            else
            {
                entityContextMenuStrip.Items[0].Enabled = false;
                entityContextMenuStrip.Items[0].Visible = false;
                entityContextMenuStrip.Items[1].Enabled = false;
                entityContextMenuStrip.Items[1].Visible = false;
            }
        }

        /// <summary>
        /// SelectionUI receives each change of this option at once, and SelectionDialog_FormClosed
        /// sends the final value again after Done; the save option below works the same way.
        /// </summary>
        private void autoGenerateMaterialSelectionsChkBox_Click(object sender, EventArgs e)
        {
            selectionUI.SetGenerateMaterialSelectionsFlag(GenerateMaterialSelectionsCheckBox.Checked);
        }

        private void saveSelectionsChkBox_Click(object sender, EventArgs e)
        {
            selectionUI.SetSaveSelectionListInInvFileFlag(saveSelectionsChkBox.Checked);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also frees the context menus and tooltips that were created
            // with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds all controls. The selection list uses MultiExtended while the entity list keeps
        /// the default single selection, which limits entity deletes to one name. StartPosition is
        /// Manual, so the form appears wherever its Location is set before it is shown. The
        /// context-menu item order fixed here is what the Opening handlers index into.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionDialog));
            this.done = new System.Windows.Forms.Button();
            this.selectionContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterSelectionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.objectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.domainToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.faceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.edgeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vertexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.autoGenerateMaterialSelectionsChkBox = new System.Windows.Forms.CheckBox();
            this.saveSelectionsChkBox = new System.Windows.Forms.CheckBox();
            this.selectionLstBox = new System.Windows.Forms.ListBox();
            this.entityLstBox = new System.Windows.Forms.ListBox();
            this.entityContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteEntityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearEntityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSelectionTxtBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.faceChkBox = new System.Windows.Forms.CheckBox();
            this.edgeChkBox = new System.Windows.Forms.CheckBox();
            this.vertexChkBox = new System.Windows.Forms.CheckBox();
            this.domainChkBox = new System.Windows.Forms.CheckBox();
            this.objectChkbox = new System.Windows.Forms.CheckBox();
            this.createSelectionBtn = new System.Windows.Forms.Button();
            this.deleteSelectionBtn = new System.Windows.Forms.Button();
            this.clearSelectionBtn = new System.Windows.Forms.Button();
            this.mergeSelectionBtn = new System.Windows.Forms.Button();
            this.deleteEntityBtn = new System.Windows.Forms.Button();
            this.clearEntityBtn = new System.Windows.Forms.Button();
            this.objectSelectionFilterTP = new System.Windows.Forms.ToolTip(this.components);
            this.bodySelectionFilterTP = new System.Windows.Forms.ToolTip(this.components);
            this.faceSelectionFilterTP = new System.Windows.Forms.ToolTip(this.components);
            this.edgeSelectionFilterTP = new System.Windows.Forms.ToolTip(this.components);
            this.vertexSelectionFilterTP = new System.Windows.Forms.ToolTip(this.components);
            this.newSelectionTP = new System.Windows.Forms.ToolTip(this.components);
            this.deleteSelectionTP = new System.Windows.Forms.ToolTip(this.components);
            this.clearSelectionsTP = new System.Windows.Forms.ToolTip(this.components);
            this.mergeSelectionsTP = new System.Windows.Forms.ToolTip(this.components);
            this.deleteEntityTP = new System.Windows.Forms.ToolTip(this.components);
            this.clearEntitiesTP = new System.Windows.Forms.ToolTip(this.components);
            this.selectionContextMenuStrip.SuspendLayout();
            this.entityContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // done
            // 
            this.done.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.done.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.done.Location = new System.Drawing.Point(220, 321);
            this.done.Name = "done";
            this.done.Size = new System.Drawing.Size(75, 23);
            this.done.TabIndex = 0;
            this.done.Text = "Done";
            this.done.UseVisualStyleBackColor = true;
            this.done.Click += new System.EventHandler(this.done_Click);
            // 
            // selectionContextMenuStrip
            // 
            this.selectionContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createSelectionToolStripMenuItem,
            this.deleteSelectionToolStripMenuItem,
            this.clearSelectionToolStripMenuItem,
            this.mergeSelectionToolStripMenuItem,
            this.filterSelectionsToolStripMenuItem});
            this.selectionContextMenuStrip.Name = "contextMenuStrip1";
            this.selectionContextMenuStrip.Size = new System.Drawing.Size(160, 114);
            this.selectionContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.selectionContextMenuStrip_Opening);
            // 
            // createSelectionToolStripMenuItem
            // 
            this.createSelectionToolStripMenuItem.Name = "createSelectionToolStripMenuItem";
            this.createSelectionToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.createSelectionToolStripMenuItem.Text = "Create Selection";
            this.createSelectionToolStripMenuItem.Click += new System.EventHandler(this.createSelectionToolStripMenuItem_Click);
            // 
            // deleteSelectionToolStripMenuItem
            // 
            this.deleteSelectionToolStripMenuItem.Name = "deleteSelectionToolStripMenuItem";
            this.deleteSelectionToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.deleteSelectionToolStripMenuItem.Text = "Delete";
            this.deleteSelectionToolStripMenuItem.Click += new System.EventHandler(this.deleteSelectionToolStripMenuItem_Click);
            // 
            // clearSelectionToolStripMenuItem
            // 
            this.clearSelectionToolStripMenuItem.Name = "clearSelectionToolStripMenuItem";
            this.clearSelectionToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.clearSelectionToolStripMenuItem.Text = "Clear";
            this.clearSelectionToolStripMenuItem.Click += new System.EventHandler(this.clearSelectionToolStripMenuItem_Click);
            // 
            // mergeSelectionToolStripMenuItem
            // 
            this.mergeSelectionToolStripMenuItem.Name = "mergeSelectionToolStripMenuItem";
            this.mergeSelectionToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.mergeSelectionToolStripMenuItem.Text = "Merge";
            this.mergeSelectionToolStripMenuItem.Click += new System.EventHandler(this.mergeToolStripMenuItem_Click);
            // 
            // filterSelectionsToolStripMenuItem
            // 
            this.filterSelectionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allToolStripMenuItem,
            this.objectToolStripMenuItem,
            this.domainToolStripMenuItem,
            this.faceToolStripMenuItem,
            this.edgeToolStripMenuItem,
            this.vertexToolStripMenuItem});
            this.filterSelectionsToolStripMenuItem.Name = "filterSelectionsToolStripMenuItem";
            this.filterSelectionsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.filterSelectionsToolStripMenuItem.Text = "Selection Filter";
            // 
            // allToolStripMenuItem
            // 
            this.allToolStripMenuItem.Name = "allToolStripMenuItem";
            this.allToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.allToolStripMenuItem.Text = "All";
            this.allToolStripMenuItem.Click += new System.EventHandler(this.allToolStripMenuItem_Click);
            // 
            // objectToolStripMenuItem
            // 
            this.objectToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("objectToolStripMenuItem.Image")));
            this.objectToolStripMenuItem.Name = "objectToolStripMenuItem";
            this.objectToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.objectToolStripMenuItem.Text = "Object";
            this.objectToolStripMenuItem.Click += new System.EventHandler(this.objectToolStripMenuItem_Click);
            // 
            // domainToolStripMenuItem
            // 
            this.domainToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("domainToolStripMenuItem.Image")));
            this.domainToolStripMenuItem.Name = "domainToolStripMenuItem";
            this.domainToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.domainToolStripMenuItem.Text = "Domain";
            this.domainToolStripMenuItem.Click += new System.EventHandler(this.domainToolStripMenuItem_Click);
            // 
            // faceToolStripMenuItem
            // 
            this.faceToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("faceToolStripMenuItem.Image")));
            this.faceToolStripMenuItem.Name = "faceToolStripMenuItem";
            this.faceToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.faceToolStripMenuItem.Text = "Face";
            this.faceToolStripMenuItem.Click += new System.EventHandler(this.faceToolStripMenuItem_Click);
            // 
            // edgeToolStripMenuItem
            // 
            this.edgeToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("edgeToolStripMenuItem.Image")));
            this.edgeToolStripMenuItem.Name = "edgeToolStripMenuItem";
            this.edgeToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.edgeToolStripMenuItem.Text = "Edge";
            this.edgeToolStripMenuItem.Click += new System.EventHandler(this.edgeToolStripMenuItem_Click);
            // 
            // vertexToolStripMenuItem
            // 
            this.vertexToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("vertexToolStripMenuItem.Image")));
            this.vertexToolStripMenuItem.Name = "vertexToolStripMenuItem";
            this.vertexToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.vertexToolStripMenuItem.Text = "Vertex";
            this.vertexToolStripMenuItem.Click += new System.EventHandler(this.vertexToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Selections";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 178);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Entities";
            // 
            // autoGenerateMaterialSelectionsChkBox
            // 
            this.autoGenerateMaterialSelectionsChkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.autoGenerateMaterialSelectionsChkBox.AutoSize = true;
            this.autoGenerateMaterialSelectionsChkBox.Location = new System.Drawing.Point(16, 279);
            this.autoGenerateMaterialSelectionsChkBox.Name = "autoGenerateMaterialSelectionsChkBox";
            this.autoGenerateMaterialSelectionsChkBox.Size = new System.Drawing.Size(210, 17);
            this.autoGenerateMaterialSelectionsChkBox.TabIndex = 5;
            this.autoGenerateMaterialSelectionsChkBox.Text = "Auto-generate selections from materials";
            this.autoGenerateMaterialSelectionsChkBox.UseVisualStyleBackColor = true;
            this.autoGenerateMaterialSelectionsChkBox.Click += new System.EventHandler(this.autoGenerateMaterialSelectionsChkBox_Click);
            // 
            // saveSelectionsChkBox
            // 
            this.saveSelectionsChkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveSelectionsChkBox.AutoSize = true;
            this.saveSelectionsChkBox.Location = new System.Drawing.Point(16, 302);
            this.saveSelectionsChkBox.Name = "saveSelectionsChkBox";
            this.saveSelectionsChkBox.Size = new System.Drawing.Size(170, 17);
            this.saveSelectionsChkBox.TabIndex = 6;
            this.saveSelectionsChkBox.Text = "Save selections in Inventor file";
            this.saveSelectionsChkBox.UseVisualStyleBackColor = true;
            this.saveSelectionsChkBox.Click += new System.EventHandler(this.saveSelectionsChkBox_Click);
            // 
            // selectionLstBox
            // 
            this.selectionLstBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectionLstBox.ContextMenuStrip = this.selectionContextMenuStrip;
            this.selectionLstBox.FormattingEnabled = true;
            this.selectionLstBox.Location = new System.Drawing.Point(133, 38);
            this.selectionLstBox.Name = "selectionLstBox";
            this.selectionLstBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.selectionLstBox.Size = new System.Drawing.Size(133, 95);
            this.selectionLstBox.TabIndex = 8;
            this.selectionLstBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.selectionLstBox_MouseUp);
            // 
            // entityLstBox
            // 
            this.entityLstBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.entityLstBox.ContextMenuStrip = this.entityContextMenuStrip;
            this.entityLstBox.FormattingEnabled = true;
            this.entityLstBox.Location = new System.Drawing.Point(133, 178);
            this.entityLstBox.Name = "entityLstBox";
            this.entityLstBox.Size = new System.Drawing.Size(133, 95);
            this.entityLstBox.TabIndex = 9;
            this.entityLstBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.entityLstBox_MouseClick);
            // 
            // entityContextMenuStrip
            // 
            this.entityContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteEntityToolStripMenuItem,
            this.clearEntityToolStripMenuItem});
            this.entityContextMenuStrip.Name = "contextMenuStrip2";
            this.entityContextMenuStrip.Size = new System.Drawing.Size(108, 48);
            this.entityContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.entityContextMenuStrip_Opening);
            // 
            // deleteEntityToolStripMenuItem
            // 
            this.deleteEntityToolStripMenuItem.Name = "deleteEntityToolStripMenuItem";
            this.deleteEntityToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.deleteEntityToolStripMenuItem.Text = "Delete";
            this.deleteEntityToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // clearEntityToolStripMenuItem
            // 
            this.clearEntityToolStripMenuItem.Name = "clearEntityToolStripMenuItem";
            this.clearEntityToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.clearEntityToolStripMenuItem.Text = "Clear";
            this.clearEntityToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // editSelectionTxtBox
            // 
            this.editSelectionTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editSelectionTxtBox.Location = new System.Drawing.Point(132, 152);
            this.editSelectionTxtBox.Name = "editSelectionTxtBox";
            this.editSelectionTxtBox.Size = new System.Drawing.Size(133, 20);
            this.editSelectionTxtBox.TabIndex = 10;
            this.editSelectionTxtBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.editSelectionTxtBox_KeyDown);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 152);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Selection Name";
            // 
            // faceChkBox
            // 
            this.faceChkBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.faceChkBox.Image = ((System.Drawing.Image)(resources.GetObject("faceChkBox.Image")));
            this.faceChkBox.Location = new System.Drawing.Point(180, 10);
            this.faceChkBox.Name = "faceChkBox";
            this.faceChkBox.Size = new System.Drawing.Size(24, 23);
            this.faceChkBox.TabIndex = 15;
            this.faceSelectionFilterTP.SetToolTip(this.faceChkBox, "Filter Face Selections");
            this.faceChkBox.UseVisualStyleBackColor = true;
            this.faceChkBox.Click += new System.EventHandler(this.faceChkBox_Click);
            // 
            // edgeChkBox
            // 
            this.edgeChkBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.edgeChkBox.Image = ((System.Drawing.Image)(resources.GetObject("edgeChkBox.Image")));
            this.edgeChkBox.Location = new System.Drawing.Point(204, 10);
            this.edgeChkBox.Name = "edgeChkBox";
            this.edgeChkBox.Size = new System.Drawing.Size(24, 23);
            this.edgeChkBox.TabIndex = 16;
            this.edgeSelectionFilterTP.SetToolTip(this.edgeChkBox, "Filter Edge Selections");
            this.edgeChkBox.UseVisualStyleBackColor = true;
            this.edgeChkBox.Click += new System.EventHandler(this.edgeChkBox_Click);
            // 
            // vertexChkBox
            // 
            this.vertexChkBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.vertexChkBox.Image = ((System.Drawing.Image)(resources.GetObject("vertexChkBox.Image")));
            this.vertexChkBox.Location = new System.Drawing.Point(228, 10);
            this.vertexChkBox.Name = "vertexChkBox";
            this.vertexChkBox.Size = new System.Drawing.Size(24, 23);
            this.vertexChkBox.TabIndex = 17;
            this.vertexSelectionFilterTP.SetToolTip(this.vertexChkBox, "Filter Vertex Selections");
            this.vertexChkBox.UseVisualStyleBackColor = true;
            this.vertexChkBox.Click += new System.EventHandler(this.vertexChkBox_Click);
            // 
            // domainChkBox
            // 
            this.domainChkBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.domainChkBox.Image = ((System.Drawing.Image)(resources.GetObject("domainChkBox.Image")));
            this.domainChkBox.Location = new System.Drawing.Point(156, 10);
            this.domainChkBox.Name = "domainChkBox";
            this.domainChkBox.Size = new System.Drawing.Size(24, 23);
            this.domainChkBox.TabIndex = 19;
            this.bodySelectionFilterTP.SetToolTip(this.domainChkBox, "Filter Body Selections");
            this.domainChkBox.UseVisualStyleBackColor = true;
            this.domainChkBox.Click += new System.EventHandler(this.domainChkBox_Click);
            // 
            // objectChkbox
            // 
            this.objectChkbox.Appearance = System.Windows.Forms.Appearance.Button;
            this.objectChkbox.Image = ((System.Drawing.Image)(resources.GetObject("objectChkbox.Image")));
            this.objectChkbox.Location = new System.Drawing.Point(132, 10);
            this.objectChkbox.Name = "objectChkbox";
            this.objectChkbox.Size = new System.Drawing.Size(24, 23);
            this.objectChkbox.TabIndex = 20;
            this.objectSelectionFilterTP.SetToolTip(this.objectChkbox, "Filter Object Selections");
            this.objectChkbox.UseVisualStyleBackColor = true;
            this.objectChkbox.Click += new System.EventHandler(this.objectChkbox_Click);
            // 
            // createSelectionBtn
            // 
            this.createSelectionBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.createSelectionBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.createSelectionBtn.Image = ((System.Drawing.Image)(resources.GetObject("createSelectionBtn.Image")));
            this.createSelectionBtn.Location = new System.Drawing.Point(272, 38);
            this.createSelectionBtn.Name = "createSelectionBtn";
            this.createSelectionBtn.Size = new System.Drawing.Size(22, 23);
            this.createSelectionBtn.TabIndex = 21;
            this.newSelectionTP.SetToolTip(this.createSelectionBtn, "New Selection");
            this.createSelectionBtn.UseVisualStyleBackColor = true;
            this.createSelectionBtn.Click += new System.EventHandler(this.createSelectionBtn_Click);
            // 
            // deleteSelectionBtn
            // 
            this.deleteSelectionBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteSelectionBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.deleteSelectionBtn.Image = ((System.Drawing.Image)(resources.GetObject("deleteSelectionBtn.Image")));
            this.deleteSelectionBtn.Location = new System.Drawing.Point(272, 61);
            this.deleteSelectionBtn.Name = "deleteSelectionBtn";
            this.deleteSelectionBtn.Size = new System.Drawing.Size(22, 23);
            this.deleteSelectionBtn.TabIndex = 22;
            this.deleteSelectionTP.SetToolTip(this.deleteSelectionBtn, "Delete Selection");
            this.deleteSelectionBtn.UseVisualStyleBackColor = true;
            this.deleteSelectionBtn.Click += new System.EventHandler(this.deleteSelectionBtn_Click);
            // 
            // clearSelectionBtn
            // 
            this.clearSelectionBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clearSelectionBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.clearSelectionBtn.Image = ((System.Drawing.Image)(resources.GetObject("clearSelectionBtn.Image")));
            this.clearSelectionBtn.Location = new System.Drawing.Point(272, 84);
            this.clearSelectionBtn.Name = "clearSelectionBtn";
            this.clearSelectionBtn.Size = new System.Drawing.Size(22, 24);
            this.clearSelectionBtn.TabIndex = 23;
            this.clearSelectionsTP.SetToolTip(this.clearSelectionBtn, "Clear Selections");
            this.clearSelectionBtn.UseVisualStyleBackColor = true;
            this.clearSelectionBtn.Click += new System.EventHandler(this.clearSelectionBtn_Click);
            // 
            // mergeSelectionBtn
            // 
            this.mergeSelectionBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mergeSelectionBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mergeSelectionBtn.Image = ((System.Drawing.Image)(resources.GetObject("mergeSelectionBtn.Image")));
            this.mergeSelectionBtn.Location = new System.Drawing.Point(272, 108);
            this.mergeSelectionBtn.Name = "mergeSelectionBtn";
            this.mergeSelectionBtn.Size = new System.Drawing.Size(22, 24);
            this.mergeSelectionBtn.TabIndex = 24;
            this.mergeSelectionsTP.SetToolTip(this.mergeSelectionBtn, "Merge Selections");
            this.mergeSelectionBtn.UseVisualStyleBackColor = true;
            this.mergeSelectionBtn.Click += new System.EventHandler(this.mergeSelectionBtn_Click);
            // 
            // deleteEntityBtn
            // 
            this.deleteEntityBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteEntityBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.deleteEntityBtn.Image = ((System.Drawing.Image)(resources.GetObject("deleteEntityBtn.Image")));
            this.deleteEntityBtn.Location = new System.Drawing.Point(272, 178);
            this.deleteEntityBtn.Name = "deleteEntityBtn";
            this.deleteEntityBtn.Size = new System.Drawing.Size(22, 23);
            this.deleteEntityBtn.TabIndex = 25;
            this.deleteEntityTP.SetToolTip(this.deleteEntityBtn, "Delete Entity");
            this.deleteEntityBtn.UseVisualStyleBackColor = true;
            this.deleteEntityBtn.Click += new System.EventHandler(this.deleteEntityBtn_Click);
            // 
            // clearEntityBtn
            // 
            this.clearEntityBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.clearEntityBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.clearEntityBtn.Image = ((System.Drawing.Image)(resources.GetObject("clearEntityBtn.Image")));
            this.clearEntityBtn.Location = new System.Drawing.Point(272, 201);
            this.clearEntityBtn.Name = "clearEntityBtn";
            this.clearEntityBtn.Size = new System.Drawing.Size(22, 24);
            this.clearEntityBtn.TabIndex = 26;
            this.clearEntitiesTP.SetToolTip(this.clearEntityBtn, "Clear Entities");
            this.clearEntityBtn.UseVisualStyleBackColor = true;
            this.clearEntityBtn.Click += new System.EventHandler(this.clearEntityBtn_Click);
            // 
            // SelectionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(299, 352);
            this.Controls.Add(this.clearEntityBtn);
            this.Controls.Add(this.deleteEntityBtn);
            this.Controls.Add(this.mergeSelectionBtn);
            this.Controls.Add(this.clearSelectionBtn);
            this.Controls.Add(this.deleteSelectionBtn);
            this.Controls.Add(this.createSelectionBtn);
            this.Controls.Add(this.objectChkbox);
            this.Controls.Add(this.domainChkBox);
            this.Controls.Add(this.vertexChkBox);
            this.Controls.Add(this.edgeChkBox);
            this.Controls.Add(this.faceChkBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.editSelectionTxtBox);
            this.Controls.Add(this.entityLstBox);
            this.Controls.Add(this.selectionLstBox);
            this.Controls.Add(this.saveSelectionsChkBox);
            this.Controls.Add(this.autoGenerateMaterialSelectionsChkBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.done);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(315, 390);
            this.Name = "SelectionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "RENNETOR Selections";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SelectionDialog_FormClosed);
            this.Load += new System.EventHandler(this.SelectionDialog_Load);
            this.selectionContextMenuStrip.ResumeLayout(false);
            this.entityContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
