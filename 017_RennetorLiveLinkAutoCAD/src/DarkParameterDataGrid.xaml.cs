/*
 * Shows the constraint parameters of the current drawing in a grid. On construction it loads them
 * through the injected ITransactionManager, binds a ParameterRootViewModel built from the returned
 * selection, and records the file name. The save checkbox passes its state to the manager as soon
 * as it changes. The save button writes the selection, reports through Active.WriteMessage and
 * raises DoneEvent. If the manager returns no parameter list, the view model stays null and the
 * save handler reports that the file has no parameters.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD
{
    [PartMetadata("RennetorVersion", "5.0")]
    public partial class DarkParameterDataGrid : UserControl
    {
        ITransactionManager _TransactionManager;
        ParameterRootViewModel _ViewModel;
        /// <summary>
        /// Captured after InitializeData and compared with the current file name when saving.
        /// </summary>
        string _ActiveDocument;
        

        public DarkParameterDataGrid(ITransactionManager transactionManager)
        {
            if (transactionManager == null)
            {
                throw new ArgumentNullException("transactionManager");
            }
            _TransactionManager = transactionManager;
            InitializeComponent();
            // Must follow InitializeComponent, because InitializeData sets ParamsGrid.ItemsSource
            // and ParamsGrid is only created when the XAML loads.
            InitializeData();
            _ActiveDocument = _TransactionManager.GetFileName(); 
            
        }

        public void InitializeData()
        {
            var constraintParameters = _TransactionManager.GetConstraintParameters();
            if (constraintParameters != null)
            {
                // The list returned by UpdateParameterSelection, not constraintParameters itself,
                // is what the view model and the grid show.
                var previouslySelected = _TransactionManager.UpdateParameterSelection(constraintParameters);
                _ViewModel = new ParameterRootViewModel(previouslySelected);
                this.DataContext = _ViewModel;
                this.ParamsGrid.ItemsSource = _ViewModel.Parameters;
                // Gives the manager the starting AppendToDwgFile value, which is true when any
                // parameter already carries a synchronization tag.
                _TransactionManager.SaveSelectionToExternalModel(_ViewModel.AppendToDwgFile);
            }
        }


        public event EventHandler DoneEvent;

        private void SaveDocumentCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _TransactionManager.SaveSelectionToExternalModel(true);
        }

        private void SaveDocumentCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _TransactionManager.SaveSelectionToExternalModel(false);
        }

        private void SaveParamSelectionButton_Click(object sender, RoutedEventArgs e)
        {
            var docName = _TransactionManager.GetFileName();

            if (_ActiveDocument.Equals(docName) && _ViewModel != null)
            {
                _TransactionManager.CreateParameterSelection(_ViewModel.ObservableParameters);

                var name = System.IO.Path.GetFileName(Active.DocumentName);

                // IsChecked is a nullable bool, so an indeterminate (null) state takes the else
                // branch just like unchecked.
                if (SaveDocumentCheckBox.IsChecked.HasValue && SaveDocumentCheckBox.IsChecked.Value)
                {
                    if (_ViewModel.ObservableParameters.Any(x => x.IsSelectedForTransfer))
                    {
                        Active.WriteMessage(string.Format("Parameter selection tag(s) appended to file {0} for transfer to RENNETOR Multiphysics\n", name));
                        Active.WriteMessage(string.Format("To retain this selection in {0}, remember to save the file\n", name));
                    }
                    else
                    {
                        Active.WriteMessage(string.Format("Parameter selection cleared from file {0}\n", name));
                        Active.WriteMessage(string.Format("To permanently clear parameter selection tag(s) from {0} remember to save the file\n", name));
                    }
                }
                else
                {
                    if (_ViewModel.ObservableParameters.Any(x => x.IsSelectedForTransfer))
                    {
                        Active.WriteMessage("Parameter selection created for transfer to RENNETOR Multiphysics\n");
                    }
                    else
                    {
                        Active.WriteMessage("Parameter selection cleared\n");
                    }
                }
            }
            else
            {
                // Reached when the view model is null or when the current file name differs from
                // the one captured at construction.
                Active.WriteMessage("File contains no parameters\n");
            }

            OnDoneEvent(this, EventArgs.Empty);
        }

        public void OnDoneEvent(object sender, EventArgs e)
        {
            // Copying the handler to a local first means a subscriber that detaches after the null
            // check cannot cause a call through null.
            var handler = DoneEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
