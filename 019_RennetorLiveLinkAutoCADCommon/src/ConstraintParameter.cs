/*
 * Holds one parameter's data as it moves between a drawing and the simulation tool: its name,
 * expressions and units on both sides, and the identifiers that tie it to a drawing object. Only
 * the transfer-selection flag raises PropertyChanged; every other property is a plain
 * auto-property that notifies nobody, so a bound view refreshes on that flag alone.
 */
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class ConstraintParameter : IParameterEntity, IDrawingEntity, INotifyPropertyChanged
    {
        #region Fields

        private bool _IsSelected;

        #endregion

        #region Constructors

        public ConstraintParameter()
        {
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public string AutocadExpression { get; set; }

        public string RennetorExpression { get; set; }

        public string RoundedExpression { get; set; }

        /// <summary>
        /// Read-only alias: Unit always returns AutocadUnit, so setting AutocadUnit changes both.
        /// </summary>
        public string Unit{ get { return this.AutocadUnit; } }

        public string AutocadUnit { get; set; }

        public string RennetorUnit { get; set; }

        public string ParameterType { get; set; }

        public string RennetorName { get; set; }

        public string NominalValue { get; set; }

        public bool IsSelectableForTransfer { get; set; }

        public bool IsUserParameter { get; set; }

        public bool IsSelectedForTransfer
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // Notifies only on a real change, so assigning the current value again raises
                // nothing.
                if (value != _IsSelected)
                {
                    _IsSelected = value;
                    this.NotifyPropertyChanged(this, "IsSelectedForTransfer");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The sender argument is ignored; the event always reports this instance as its sender.
        /// </summary>
        private void NotifyPropertyChanged(object sender, string propertyname)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion
        /// <summary>
        /// Handle, ObjectId and SyncId identify the linked drawing object; none of them is checked
        /// or kept in step with the others here.
        /// </summary>
        public Handle Handle { get; set; }

        public ObjectId ObjectId { get; set; }

        public Guid SyncId { get; set; }

        public bool HasExtensionDictionary { get; set; }

        public bool HasSynchronizationTag { get; set; }

        public string SynchronizationVersion { get; set; }
    }
}
