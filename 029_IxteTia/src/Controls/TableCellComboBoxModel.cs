/*
 * A drop-down cell whose Data always follows the selected choice's value. The choices come from
 * the constructor and can be replaced by a server update, after which the earlier value is
 * selected again among the new choices when it is still present.
 */
using Rennetor.NData;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IxteTia.Controls
{
    public class TableCellComboBoxModel : TableCellDataModel
    {
        private TableCellChoiceModel selectedChoice;
        public TableCellChoiceModel SelectedChoice
        {
            get
            {
                return this.selectedChoice;
            }
            set
            {
                if (this.selectedChoice != value)
                {
                    // Setting the selection also writes Data, so a null choice clears Data.
                    this.selectedChoice = value;
                    if (this.selectedChoice != null)
                    {
                        this.Data = this.selectedChoice.Value;
                    }
                    else
                    {
                        this.Data = null;
                    }
                    FirePropertyChanged("SelectedChoice");
                }
            }
        }
        public ObservableCollection<TableCellChoiceModel> Choices { get; private set; }

        /// <summary>
        /// The last choice whose value matches data is selected. If none matches, no choice is
        /// selected but Data keeps the string passed in.
        /// </summary>
        public TableCellComboBoxModel(TableModel tableModel, string data, bool editable, List<TableCellChoiceModel> choices) : base(tableModel, data, editable)
        {
            this.Choices = new ObservableCollection<TableCellChoiceModel>(choices);
            foreach (TableCellChoiceModel choice in this.Choices)
            {
                if (choice.Value == data)
                {
                    this.SelectedChoice = choice;
                }
            }
        }

        public override void ApplyChanges(NTableCellUpdate nTableCellUpdate)
        {
            // Descriptions is read at the same indexes as Values, so it needs at least as many
            // entries.
            if ((nTableCellUpdate.Type & NTableCellUpdate.CHOICES) > 0)
            {
                // The value is saved before the list is cleared so it can be selected again among
                // the new choices.
                var selectedValue = this.Data;
                Choices.Clear();
                for (int i = 0; i < nTableCellUpdate.Values.Count; i++)
                {
                    Choices.Add(new TableCellChoiceModel(tableModel, nTableCellUpdate.Descriptions[i], nTableCellUpdate.Values[i]));
                }
                // When the same update also carries a value, base.ApplyChanges selects it instead.
                if ((nTableCellUpdate.Type & NTableCellUpdate.VALUE) == 0)
                {
                    this.ApplyValue(selectedValue);
                }
            }
            base.ApplyChanges(nTableCellUpdate);
        }

        /// <summary>
        /// Selects by value, with the last match winning; a value with no match leaves the current
        /// selection and Data unchanged.
        /// </summary>
        protected override void ApplyValue(string value)
        {
            foreach (TableCellChoiceModel choice in this.Choices)
            {
                if (choice.Value == value)
                {
                    this.SelectedChoice = choice;
                }
            }
        }
    }
}
