/*
 * One level row of the settings panel with its rooms. Selected notifies and then calls the shared
 * OnSelectionChanged callback; the select and deselect commands are shared by all levels and are
 * handed in by ConfigurationSettingsViewModel.LoadData.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class LevelInfo : ILevelInfo, INotifyPropertyChanged
    {
        public static Action<LevelInfo> OnSelectionChanged { get; set; }

        public static ICommand SelectLevelRoomsCommand { get; set; }

        public static ICommand DeselectLevelRoomsCommand { get; set; }

        public int LevelId { get; set; }

        public string Name { get; set; }

        public string UniqueId { get; set; }

        public ObservableCollection<RoomInfo> Rooms { get; set; }

        bool selected;
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                NotifyPropertyChanged("Selected");

                if (OnSelectionChanged != null)
                {
                    OnSelectionChanged(this);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
