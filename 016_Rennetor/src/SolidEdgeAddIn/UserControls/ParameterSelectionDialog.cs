/*
 * Shows the document's parameters in a tree grid with five columns: type, name, value, formula and
 * a check box. Clicking a row looks up the row's name among the active document's variables; if
 * the match is a dimension, it is highlighted and selected in the CAD window. Clicking the check
 * box toggles it and adds the name to, or removes it from, the active document's parameter list
 * through the shared handler. The save check box passes its state on to the parameter UI.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Rennetor.CadInterface.TelvaDex;

using SolidEdgeAddIn.Properties;
using SolidEdgeFramework;
using SolidEdgeFrameworkSupport;
using Rennetor.SolidEdgeAddIn.CADParameters;

namespace SolidEdgeAddIn.UserControls
{
    public class ParameterSelectionDialog : Form
    {
        private Rennetor.SolidEdgeAddIn.CADParameters.ParameterUI parameterUI;
        /// <summary>
        /// Copied from parameterUI at construction, so a later change to parameterUI's handler is
        /// not seen here. The CellClick path, by contrast, reads parameterUI.ParameterHandler on
        /// every click.
        /// </summary>
        private SEParameterHandler _ParameterHandler;
        private HighlightSet _DimHighlightSet;

        private System.ComponentModel.IContainer components = null;
        private TreeDataGridView paramTreeDataGridView;
        private System.Windows.Forms.CheckBox saveCheckBox;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParameterType;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParameterName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.DataGridViewTextBoxColumn Formula;
        private System.Windows.Forms.DataGridViewCheckBoxColumn AddtoRENNETORModel;

        public TreeDataGridView ParamTreeDataGridView
        {
            get
            {
                return paramTreeDataGridView;
            }
        }

        public ParameterSelectionDialog(ParameterUI parameterUI)
        {
            this.parameterUI = parameterUI;
            this._ParameterHandler = parameterUI.ParameterHandler;
            InitializeComponent();
        }

        /// <summary>
        /// Changing Checked raises CheckStateChanged, so this method also ends up calling
        /// SetSaveInCadFileFlag.
        /// </summary>
        public void SetSaveCheckBox(bool flag)
        {
            saveCheckBox.Checked = flag;
        }

        private void paramTreeDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row, and indexing Rows with it would throw.
            if (e.RowIndex == -1) return;

            DataGridViewCell currentCell = paramTreeDataGridView.CurrentCell;
            SolidEdgeFramework.Application seApplication = parameterUI.ParameterHandler.Application;
            // The active document is read on every click, so lookups follow whichever document is
            // active now. The cast needs a document to be open.
            SolidEdgeDocument seDocument = (SolidEdgeDocument)seApplication.ActiveDocument;

            // Index 0 is the Type column; a click there selects the whole row.
            if (currentCell != null && paramTreeDataGridView.Columns[e.ColumnIndex].Index == 0)
            {
                paramTreeDataGridView.Rows[e.RowIndex].Selected = true;
            }
            // Index 4 is the check box column, which CellContentClick handles instead.
            if (paramTreeDataGridView.Columns[e.ColumnIndex].Index != 4)
            {
                string parameterName = (string)(paramTreeDataGridView.Rows[e.RowIndex].Cells["ParameterName"].Value);
                Variables variables = (Variables)seDocument.Variables;
                // The lookup uses the text in the row's ParameterName cell, and only the first
                // match is used below.
                VariableList variableList = (VariableList)variables.Query(parameterName, null, null, true);
                SelectSet selectSet = seApplication.ActiveSelectSet;

                if (variableList.Count > 0)
                {
                    // For a variable that is not a dimension, the as-cast yields null, and the
                    // code falls through to clearing the selection.
                    Dimension dimension = variableList.Item(1) as Dimension;
                    if (dimension != null)
                    {
                        HighlightSets dimHighlightSets = seDocument.HighlightSets;
                        // Each click replaces the previous highlight set with a new one. The
                        // selection is then replaced by that set's first item, which is the
                        // dimension just added.
                        if (_DimHighlightSet != null) _DimHighlightSet.Delete();
                        HighlightSet dimHighlightSet = dimHighlightSets.Add();
                        _DimHighlightSet = dimHighlightSet;
                        dimHighlightSet.AddItem(dimension);
                        selectSet.RemoveAll();
                        selectSet.Add(dimHighlightSet.Item(1));
                        return;
                    }
                    // The first match is not a dimension, so any earlier selection is cleared.
                    selectSet.RemoveAll();
                }
            }
        }

        #region saveCheckBox

        /// <summary>
        /// Forwards every change, including those made through SetSaveCheckBox, to the parameter
        /// UI.
        /// </summary>
        private void saveCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            parameterUI.SetSaveInCadFileFlag(saveCheckBox.Checked);
        }

        #endregion

        private void paramTreeDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1) return;
            
            // Reads CurrentCell rather than the event arguments. The as-cast gives null for any
            // cell that is not a tree check box cell.
            TreeDataGridViewCheckBoxCell checkBoxCell = paramTreeDataGridView.CurrentCell as TreeDataGridViewCheckBoxCell;

            // Read-only check boxes are ignored, so their rows keep their state.
            if (checkBoxCell != null && paramTreeDataGridView.Columns[e.ColumnIndex].Index == 4 && !checkBoxCell.ReadOnly)
            {
                // The value is toggled here by hand and the handler is updated to match, which
                // keeps the grid and the list in step. The cast assumes the value is a non-null
                // bool.
                if ((bool)checkBoxCell.Value)
                {
                    checkBoxCell.Value = false;

                    string parameterName = (string)(paramTreeDataGridView.Rows[e.RowIndex].Cells["ParameterName"].Value);
                    _ParameterHandler.RemoveFromParameterListForActiveDoc(parameterName);
                }
                else
                {
                    checkBoxCell.Value = true;

                    string parameterName = (string)(paramTreeDataGridView.Rows[e.RowIndex].Cells["ParameterName"].Value);
                    _ParameterHandler.AddToParameterListForActiveDoc(parameterName);
                }
            }
        }

        private void ParameterSelectionDialog_Resize(object sender, EventArgs e)
        {

        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.saveCheckBox = new System.Windows.Forms.CheckBox();
            this.paramTreeDataGridView = new Rennetor.CadInterface.TelvaDex.TreeDataGridView();
            this.ParameterType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ParameterName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Formula = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AddtoRENNETORModel = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.paramTreeDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // saveCheckBox
            // 
            this.saveCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveCheckBox.AutoSize = true;
            this.saveCheckBox.Location = new System.Drawing.Point(12, 470);
            this.saveCheckBox.Name = "saveCheckBox";
            this.saveCheckBox.Size = new System.Drawing.Size(136, 17);
            this.saveCheckBox.TabIndex = 1;
            this.saveCheckBox.Text = "Save to Solid Edge File";
            this.saveCheckBox.UseVisualStyleBackColor = true;
            this.saveCheckBox.CheckStateChanged += new System.EventHandler(this.saveCheckBox_CheckStateChanged);
            // 
            // paramTreeDataGridView
            // 
            this.paramTreeDataGridView.AllowUserToAddRows = false;
            this.paramTreeDataGridView.AllowUserToDeleteRows = false;
            this.paramTreeDataGridView.AlternatingBackColor1 = System.Drawing.SystemColors.AppWorkspace;
            this.paramTreeDataGridView.AlternatingBackColor2 = System.Drawing.Color.LightGray;
            this.paramTreeDataGridView.AlternatingColumnBackColor = false;
            this.paramTreeDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.paramTreeDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.paramTreeDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.paramTreeDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ParameterType,
            this.ParameterName,
            this.Value,
            this.Formula,
            this.AddtoRENNETORModel});
            this.paramTreeDataGridView.ExpandOnDoubleClick = false;
            this.paramTreeDataGridView.IndentRow = false;
            this.paramTreeDataGridView.Location = new System.Drawing.Point(2, 1);
            this.paramTreeDataGridView.Name = "paramTreeDataGridView";
            this.paramTreeDataGridView.RowHeadersVisible = false;
            this.paramTreeDataGridView.ShowTreeLines = true;
            this.paramTreeDataGridView.Size = new System.Drawing.Size(843, 463);
            this.paramTreeDataGridView.TabIndex = 0;
            this.paramTreeDataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.paramTreeDataGridView_CellClick);
            this.paramTreeDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.paramTreeDataGridView_CellContentClick);
            // 
            // ParameterType
            // 
            this.ParameterType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(232)))), ((int)(((byte)(232)))));
            this.ParameterType.DefaultCellStyle = dataGridViewCellStyle1;
            this.ParameterType.HeaderText = "Type";
            this.ParameterType.Name = "ParameterType";
            this.ParameterType.ReadOnly = true;
            // 
            // ParameterName
            // 
            this.ParameterName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ParameterName.HeaderText = "Parameter Name";
            this.ParameterName.Name = "ParameterName";
            this.ParameterName.ReadOnly = true;
            // 
            // Value
            // 
            this.Value.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.ReadOnly = true;
            // 
            // Formula
            // 
            this.Formula.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Formula.HeaderText = "Formula";
            this.Formula.Name = "Formula";
            this.Formula.ReadOnly = true;
            // 
            // AddtoRENNETORModel
            // 
            this.AddtoRENNETORModel.HeaderText = "Add to RENNETOR Model";
            this.AddtoRENNETORModel.Name = "AddtoRENNETORModel";
            this.AddtoRENNETORModel.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.AddtoRENNETORModel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.AddtoRENNETORModel.Width = 178;
            // 
            // ParameterSelectionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(846, 499);
            this.Controls.Add(this.saveCheckBox);
            this.Controls.Add(this.paramTreeDataGridView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParameterSelectionDialog";
            this.ShowIcon = false;
            this.Text = "RENNETOR Parameter Selection";
            ((System.ComponentModel.ISupportInitialize)(this.paramTreeDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
