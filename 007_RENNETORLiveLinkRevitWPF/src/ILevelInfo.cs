/*
 * Describes a level as settable identifiers, a name and a selection flag, plus an observable room
 * list. Bound views see rooms as they are added or removed.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public interface ILevelInfo
    {
        int LevelId { get; set; }

        string Name { get; set; }

        string UniqueId { get; set; }

        bool Selected { get; set; }

        ObservableCollection<RoomInfo> Rooms { get; set; }
    }
}
