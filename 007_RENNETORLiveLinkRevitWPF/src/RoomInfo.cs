/*
 * Represents one room row with its level, name, id and number, and tracks whether the row is
 * selected and enabled, notifying bound controls of changes to both.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RENNETOR.LiveLink.Revit.WPF
{
    using RENNETOR.LiveLink.Revit.Interfaces;

    public class RoomInfo : INotifyPropertyChanged, IRoomInfo
    {
        public int LevelId { get; set; }
        public string LevelName { get; set; }
        public string Name { get; set; }
        public string UniqueId { get; set; }
        public int RoomNumber { get; set; }

        /// <summary>
        /// Static, so one callback serves every RoomInfo; it runs after the Selected notification
        /// on every set, even when the value is unchanged.
        /// </summary>
        public static Action<RoomInfo> OnSelectionChanged { get; set; }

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

        /// <summary>
        /// Rows start enabled.
        /// </summary>
        bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }


        public RoomInfo()
        {
        }

        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged delegate field, so the copy keeps the
        /// original's subscribers.
        /// </summary>
        public RoomInfo ShallowCopy()
        {
            return (RoomInfo)MemberwiseClone();
        }

        public new event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName] string info = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
