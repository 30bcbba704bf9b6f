/*
 * Bindable per-category options: a name and id plus two flags that start true, where each flag
 * setter raises PropertyChanged so bound check boxes refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class CategoryInfo : INotifyPropertyChanged, RENNETOR.LiveLink.Revit.Interfaces.ICategoryInfo
    {
        public string Name { get; set; }

        public int CategoryId { get; set; }

        private bool enabled = true;
        
        private bool createSelections = true;

        public bool CreateSelections
        {
            get
            {
                return createSelections;
            }
            set
            {
                createSelections = value;
                NotifyPropertyChanged("CreateSelections");
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Notification fires on every assignment, including one that repeats the current
                // value.
                enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        public CategoryInfo()
        {
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the PropertyChanged delegate, so the copy
        /// starts with the same subscribers as the original until either side changes its own
        /// handlers.
        /// </summary>
        public CategoryInfo ShallowCopy()
        {
            return (CategoryInfo)this.MemberwiseClone();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string info = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
