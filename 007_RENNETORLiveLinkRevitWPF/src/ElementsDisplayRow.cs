/*
 * One element row of the settings grid: the element and the room (and the rooms it joins) it is
 * listed for, its category and level, and the choices the user makes for it, which notify the grid.
 */
using System.ComponentModel;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.WPF
{
    /// <summary>
    /// Only IsVisible, Enabled, CreateSelection and DetailLevel raise PropertyChanged. Changing any
    /// other property after the row is bound will not refresh the grid.
    /// </summary>
    public class ElementsDisplayRow : INotifyPropertyChanged
    {
        public string DisplayText { get; set; }

        public string UniqueId { get; set; }

        public int CategoryId { get; set; }

        public CategoryInfo Category { get; set; }

        public int Level { get; set; }

        public string LevelUniqueId { get; set; }

        public string RoomId { get; set; }

        public string FromRoom { get; set; }

        public string ToRoom { get; set; }

        public bool IsElement { get; set; }

        bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                // Each of these setters notifies on every assignment, even when the value is
                // unchanged.
                isVisible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }

        bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        bool createSelection;
        public bool CreateSelection
        {
            get { return createSelection; }
            set
            {
                createSelection = value;
                NotifyPropertyChanged("CreateSelection");
            }
        }

        DetailLevel detailLevel;
        public DetailLevel DetailLevel
        {
            get { return detailLevel; }
            set
            {
                detailLevel = value;
                NotifyPropertyChanged("DetailLevel");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The string passed in must match the property name exactly, or WPF will not refresh that
        /// binding. With no listener attached, nothing is raised.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
