/*
 * Lets the user choose which CAD model parameters are copied into the simulation model, using a
 * tree grid whose editable rows carry a transfer checkbox. The caller passes a ParameterUI, fills
 * the grid through ParamTreeDataGridView, and may preset the save checkbox. Read-only rows are
 * treated as group rows and get an expand/collapse menu; editable rows get a select/deselect menu.
 * Its caption is set in SetRightClickSelectionMenuItemText just before the menu is shown, and
 * SelectMenuItem_Click reads that caption back. Closing the form by any route (Done, Escape or the
 * window's close box) saves the checked parameter names and the save-in-file choice through
 * ParameterUI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rennetor.CadInterface.TelvaDex;
using Rennetor.CadInterface.CADParameters;

namespace Rennetor.CadInterface.UserControls
{
    public class ParameterSelectionDialog : Form
    {
        /// <summary>
        /// Receives the selections when the form closes; it is set once in the constructor.
        /// </summary>
        ParameterUI parameterUI;

        /// <summary>
        /// Shown for editable rows; its single item toggles between the select and deselect
        /// captions.
        /// </summary>
        ContextMenuStrip rightClickContextMenuSelection;
        /// <summary>
        /// Shown for read-only rows; it holds Expand All and Collapse All.
        /// </summary>
        ContextMenuStrip rightClickContextMenuExpand;
        /// <summary>
        /// Placed between a parameter name and a feature name to build a cell tooltip.
        /// </summary>
        const string toolTipTextBase = " is consumed by ";

        /// <summary>
        /// SelectMenuItem_Click compares the menu caption to deSelectionText to choose the new
        /// checkbox value, so the text shown to the user also serves as the menu's state.
        /// </summary>
        const string selectionText = "Select To Transfer To RENNETOR";
        const string deSelectionText = "Deelect To Transfer To RENNETOR";
        const string expandText = "Expand All";
        const string collapseText = "Collapse All";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button doneButton;
        private TreeDataGridView paramTreeDataGridView;
        private System.Windows.Forms.CheckBox saveCheckBox;
        private System.Windows.Forms.DataGridViewTextBoxColumn parameterNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn unitColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn equationColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn transferToRennetorColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn featureColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rennetorParameterNameColumn;

        /// <summary>
        /// The context menus are built in code rather than by the designer, so they exist only
        /// after this constructor has run.
        /// </summary>
        public ParameterSelectionDialog(ParameterUI parameterUI )
        {
            InitializeComponent();

            this.parameterUI = parameterUI;

            // Initialize right-click context menu for regular rows.
            rightClickContextMenuSelection = new ContextMenuStrip();
            ToolStripMenuItem item = new ToolStripMenuItem(selectionText);
            item.AutoSize = true;
            item.Click += new EventHandler(SelectMenuItem_Click);
            rightClickContextMenuSelection.Items.Add(item);

            // Initialize right-click context menu for group rows.
            rightClickContextMenuExpand = new ContextMenuStrip();
            item = new ToolStripMenuItem(expandText);
            item.AutoSize = true;
            item.Click += new EventHandler(ExpandMenuItem_Click);
            rightClickContextMenuExpand.Items.Add(item);

            item = new ToolStripMenuItem(collapseText);
            item.AutoSize = true;
            item.Click += new EventHandler(CollapseMenuItem_Click);
            rightClickContextMenuExpand.Items.Add(item);

        }

        /// <summary>
        /// Sets the initial state of the save checkbox; its value at closing is passed on to
        /// SetSaveInCadFileFlag.
        /// </summary>
        public void SetSaveCheckBox( bool flag ) {
            saveCheckBox.Checked = flag;
        }



        /// <summary>
        /// Exposes the grid so the caller can fill its rows before the dialog is shown.
        /// </summary>
        public TreeDataGridView ParamTreeDataGridView
        {
            get { return paramTreeDataGridView; }
        }


        /// <summary>
        /// Right-click context menu with an expand all option in it.
        /// </summary>
        private void ExpandMenuItem_Click(object sender, EventArgs e)
        {
            paramTreeDataGridView.ExpandAllNodes();
        }

        /// <summary>
        /// Right-click context menu with a collapse all option in it.
        /// </summary>
        private void CollapseMenuItem_Click(object sender, EventArgs e)
        {
            paramTreeDataGridView.CollapseAllNodes();
        }

        /// <summary>
        /// Right-click context menu with a select/deselect option in it.
        /// Handles context menu events when this menu is active.
        /// </summary>
        private void SelectMenuItem_Click(object sender, EventArgs e)
        {
            // set all selected rows to true or false depending on context menu state.
            DataGridViewCell cell;
            bool state = true;
            // A deselect caption means every selected editable row was already checked, so this
            // click clears them; otherwise it checks them.
            if (rightClickContextMenuSelection.Items[0].Text == deSelectionText)
                state = false;

            paramTreeDataGridView.BeginEdit(true);
            foreach (DataGridViewRow row in paramTreeDataGridView.SelectedRows)
            {
                // Read-only rows are skipped so group rows never receive a transfer value.
                if (!row.ReadOnly)
                {
                    cell = row.Cells["transferToRennetorColumn"];
                    cell.Value = state;
                }
            }
            paramTreeDataGridView.EndEdit();
        }


        /// <summary>
        /// Sets the caption to deselect only if no selected editable row holds false. Example:
        /// three selected rows with values true, true, false give select; with true, true, true
        /// they give deselect. Rows with a null value are ignored, so a selection of only such rows
        /// also gives deselect.
        /// </summary>
        private void SetRightClickSelectionMenuItemText()
        {
            bool state = true;
            object cellValue;

            foreach (DataGridViewRow row in paramTreeDataGridView.SelectedRows)
            {
                cellValue = row.Cells["transferToRennetorColumn"].Value;
                if (cellValue != null && !row.ReadOnly && !(bool)cellValue)
                {
                    state = false;
                    break;
                }
            }

            if (state)
            {
                rightClickContextMenuSelection.Items[0].Text = deSelectionText;
                ((ToolStripMenuItem)rightClickContextMenuSelection.Items[0]).Checked = true;
            }
            else
            {
                rightClickContextMenuSelection.Items[0].Text = selectionText;
                ((ToolStripMenuItem)rightClickContextMenuSelection.Items[0]).Checked = false;
            }

        }


        /// <summary>
        /// Handles double-click behaviour on a row.
        /// If a selectable row is double clicked its transfer flag is toggled.
        /// </summary>
        private void paramTreeDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Test if a column name was double clicked.
            if (e.RowIndex == -1)
                return;

            TreeDataGridViewNode node = (TreeDataGridViewNode)paramTreeDataGridView.Rows[e.RowIndex];
            if (null != node && !node.ReadOnly)
            {
                TreeDataGridViewCheckBoxCell cell = (TreeDataGridViewCheckBoxCell)paramTreeDataGridView.Rows[e.RowIndex].Cells["transferToRennetorColumn"];
                // Flips the stored boolean, so a double click on a checked row clears it and vice
                // versa.
                cell.Value = !(cell.Value is bool && (bool)cell.Value);
            }
        }

        /// <summary>
        /// Save all user selections.
        /// </summary>
        private void SaveParameterList()
        {
            // Collects the hidden simulation-side names, not the displayed parameter names, for
            // every editable row that is checked.
            List<string> selectedParamList = new List<string>();

            DataGridViewCell cell;
            foreach (DataGridViewRow row in (System.Collections.IEnumerable)paramTreeDataGridView.Rows)
            {
                cell = row.Cells["transferToRennetorColumn"];
                //skip header row
                if (!cell.ReadOnly && IsDataCell(cell))
                {
                    // Rows whose transfer cell is read-only or holds null are filtered out above,
                    // so this cast only sees rows with a value.
                    if ((bool)(cell.Value))
                    {
                        selectedParamList.Add((string)row.Cells["rennetorParameterNameColumn"].Value);
                    }
                }
            }  //foreach row

            // The list replaces what is stored for the active document; if nothing is checked, an
            // empty list is passed.
            parameterUI.ParameterHandler.SaveParameterNameListForActiveDoc( selectedParamList );
        }



        private void doneButton_Click(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Check that the cell holds a value.
        /// </summary>
        private bool IsDataCell(DataGridViewCell cell)
        {
            // A null value marks a row that carries no parameter data, and callers use this to
            // skip it.
            if (cell.Value == null)
                return false;
     
            return true;
        }

        private void paramTreeDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if( e.RowIndex == -1 )
                return;
            // Index 1 is the unit column, by the order of the AddRange call in
            // InitializeComponent; reordering the columns changes which cell this test looks at.
            if (!IsDataCell(paramTreeDataGridView.Rows[e.RowIndex].Cells[1]))
                    return;
                
            string featureName = (string)paramTreeDataGridView.Rows[e.RowIndex].Cells["featureColumn"].Value;
            DataGridViewCell cell = paramTreeDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            // Example: parameter d0 consumed by feature Extrusion1 gets the tooltip "d0 is
            // consumed by Extrusion1"; an empty feature name clears the tooltip.
            if (featureName != "")
            {
                string paramName = (string)paramTreeDataGridView.Rows[e.RowIndex].Cells["parameterNameColumn"].Value;
                cell.ToolTipText = paramName + toolTipTextBase + featureName;
            }
            else
            {
                cell.ToolTipText = "";
            }
        }



        /// <summary>
        /// With the dialog shown modally, the Done button's DialogResult closes the form, so the
        /// selections are saved here rather than in the button's click handler.
        /// </summary>
        private void ParameterSelectionDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // first save parameter selection state
            SaveParameterList();
            // The list is saved first and the save-in-file choice is passed on after it.
            parameterUI.SetSaveInCadFileFlag(saveCheckBox.Checked);
        }


        // Handle right-click context menu for the cell.
        private void paramTreeDataGridView_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a single right click opens a menu; left clicks keep the grid's own selection
            // and expansion handling.
            if (e.Button == MouseButtons.Right && e.Clicks == 1)
            {
                DataGridView.HitTestInfo hitTestInfo = paramTreeDataGridView.HitTest(e.X, e.Y);
                if (hitTestInfo.Type == DataGridViewHitTestType.Cell)
                {
                    if (hitTestInfo.RowIndex == -1)
                        return;
                    // A row's read-only state decides which menu appears, so the caller must mark
                    // group rows read-only and parameter rows editable.
                    if (paramTreeDataGridView.Rows[hitTestInfo.RowIndex].ReadOnly == false)
                    {
                        // The caption has to be set before showing, because SelectMenuItem_Click
                        // reads it to decide what to do.
                        SetRightClickSelectionMenuItemText();
                        rightClickContextMenuSelection.Show(this, new Point(e.X, e.Y));
                    }
                    else
                    {
                        rightClickContextMenuExpand.Show(this, new Point(e.X, e.Y));
                    }
                }
            }
        }


        private void paramTreeDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the form, and that close still runs the save in FormClosing.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
                return;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The string column names set here ("transferToRennetorColumn", "featureColumn" and the
        /// others) are the keys the handlers use to look up cells, so renaming a column breaks
        /// those lookups. The feature and simulation-name columns are hidden and only supply data.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.doneButton = new System.Windows.Forms.Button();
            this.saveCheckBox = new System.Windows.Forms.CheckBox();
            this.paramTreeDataGridView = new TreeDataGridView();
            this.parameterNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.unitColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.equationColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.transferToRennetorColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.featureColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rennetorParameterNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.paramTreeDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // doneButton
            // 
            this.doneButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.doneButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.doneButton.Location = new System.Drawing.Point(683, 477);
            this.doneButton.Name = "doneButton";
            this.doneButton.Size = new System.Drawing.Size(69, 24);
            this.doneButton.TabIndex = 3;
            this.doneButton.Text = "Done";
            this.doneButton.UseVisualStyleBackColor = true;
            this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
            // 
            // saveCheckBox
            // 
            this.saveCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveCheckBox.AutoSize = true;
            this.saveCheckBox.Location = new System.Drawing.Point(9, 484);
            this.saveCheckBox.Name = "saveCheckBox";
            this.saveCheckBox.Size = new System.Drawing.Size(143, 17);
            this.saveCheckBox.TabIndex = 5;
            this.saveCheckBox.Text = "Save List In Inventor File";
            this.saveCheckBox.UseVisualStyleBackColor = true;
            // 
            // paramTreeDataGridView
            // 
            this.paramTreeDataGridView.AllowUserToAddRows = false;
            this.paramTreeDataGridView.AllowUserToDeleteRows = false;
            this.paramTreeDataGridView.AlternatingBackColor1 = System.Drawing.Color.White;
            this.paramTreeDataGridView.AlternatingBackColor2 = System.Drawing.Color.Gainsboro;
            this.paramTreeDataGridView.AlternatingColumnBackColor = true;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.paramTreeDataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.paramTreeDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.paramTreeDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.paramTreeDataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.paramTreeDataGridView.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.paramTreeDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.paramTreeDataGridView.ColumnHeadersHeight = 35;
            this.paramTreeDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.parameterNameColumn,
            this.unitColumn,
            this.equationColumn,
            this.valueColumn,
            this.transferToRennetorColumn,
            this.featureColumn,
            this.rennetorParameterNameColumn});
            this.paramTreeDataGridView.ExpandOnDoubleClick = true;
            this.paramTreeDataGridView.IndentRow = true;
            this.paramTreeDataGridView.Location = new System.Drawing.Point(9, 12);
            this.paramTreeDataGridView.Name = "paramTreeDataGridView";
            this.paramTreeDataGridView.RowHeadersVisible = false;
            this.paramTreeDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.paramTreeDataGridView.ShowTreeLines = true;
            this.paramTreeDataGridView.Size = new System.Drawing.Size(743, 440);
            this.paramTreeDataGridView.TabIndex = 4;
            this.paramTreeDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.paramTreeDataGridView_CellDoubleClick);
            this.paramTreeDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.paramTreeDataGridView_CellFormatting);
            this.paramTreeDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.paramTreeDataGridView_KeyDown);
            this.paramTreeDataGridView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.paramTreeDataGridView_MouseClick);
            // 
            // parameterNameColumn
            // 
            this.parameterNameColumn.HeaderText = "Parameter Name";
            this.parameterNameColumn.Name = "parameterNameColumn";
            this.parameterNameColumn.ReadOnly = true;
            // 
            // unitColumn
            // 
            this.unitColumn.HeaderText = "Unit";
            this.unitColumn.Name = "unitColumn";
            this.unitColumn.ReadOnly = true;
            // 
            // equationColumn
            // 
            this.equationColumn.HeaderText = "Equation";
            this.equationColumn.Name = "equationColumn";
            this.equationColumn.ReadOnly = true;
            // 
            // valueColumn
            // 
            this.valueColumn.HeaderText = "Nominal Value";
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.ReadOnly = true;
            // 
            // transferToRennetorColumn
            // 
            this.transferToRennetorColumn.HeaderText = "Add To RENNETOR Model";
            this.transferToRennetorColumn.Name = "transferToRennetorColumn";
            this.transferToRennetorColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.transferToRennetorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // featureColumn
            // 
            this.featureColumn.HeaderText = "Feature Name";
            this.featureColumn.Name = "featureColumn";
            this.featureColumn.ReadOnly = true;
            this.featureColumn.Visible = false;
            // 
            // rennetorParameterNameColumn
            // 
            this.rennetorParameterNameColumn.HeaderText = "RENNETOR Parameter Name";
            this.rennetorParameterNameColumn.Name = "rennetorParameterNameColumn";
            this.rennetorParameterNameColumn.ReadOnly = true;
            this.rennetorParameterNameColumn.Visible = false;
            // 
            // ParameterSelectionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 509);
            this.Controls.Add(this.saveCheckBox);
            this.Controls.Add(this.paramTreeDataGridView);
            this.Controls.Add(this.doneButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParameterSelectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RENNETOR Parameter Selection";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ParameterSelectionDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.paramTreeDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
