/*
 * Holds a snapshot of a model's rooms, levels, element information and categories, handed in once
 * through the constructor and kept in read-only fields. The getters for rooms, levels and
 * categories build new containers of ShallowCopy results on every call, so callers can add to or
 * reorder what they get without touching the stored data. ElementInfos and the two view lists hand
 * out the same objects every time, so changes made through them are seen by every later reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.WPF;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary>
    /// Contains a copy of the model data.
    /// </summary>
    public class ModelData : IModelData
    {
        /// <summary>
        /// Contains all the rooms
        /// </summary>
        readonly List<SpatialElementItem> rooms;

        /// <summary>
        /// Holds the levels used in the model.
        /// </summary>
        readonly List<LevelInfo> levels;

        /// <summary>
        /// Dictionary that maps Keys to their <see cref="IElementInfo"/> information.
        /// </summary>
        readonly Dictionary<string, List<IElementInfo>> elementInfos;

        /// <summary>
        /// Dictionary that maps Revit category ids to category info.
        /// </summary>
        readonly Dictionary<int, CategoryInfo> categories;

        /// <summary>
        /// Returns the level views as a list of <see cref="Tuple{T1,T2}"/> 
        /// where Item1 is the name of the view and Item2 is an Uuid.
        /// </summary>
        public List<Tuple<string, string>> LevelViews { get; set; }

        /// <summary>
        /// Returns the 3D views as a list of <see cref="Tuple{T1,T2}"/> 
        /// where Item1 is the name of the view and Item2 is an Uuid.
        /// </summary>
        public List<Tuple<string, string>> ThreeDimensionalViews { get; set; }

        /// <summary>
        /// Contains a collection of Revit <see cref="IElementInfo"/> information.
        /// The key of the dictionary 
        /// <para>- In case of element type information, the key will be the type id</para>
        /// <para>- In case of material, the key will be the material id</para>
        /// <para>- In case of level, the key will be the level id</para>
        /// </summary>
        public Dictionary<string, List<IElementInfo>> ElementInfos
        {
            // Returns the stored dictionary itself, not a copy, so adding or removing keys through
            // it changes this ModelData.
            get { return elementInfos; }
        }

        /// <summary>
        /// Returns a copy of the dictionary mapping Revit category ids to category info.
        /// </summary>
        public Dictionary<int, CategoryInfo> Categories
        {
            get
            {
                // A new dictionary is built on each read and each value goes through ShallowCopy,
                // so replacing an entry in the result leaves the stored one unchanged. The keys
                // come from a dictionary, so Add cannot meet a duplicate.
                var d = new Dictionary<int, CategoryInfo>();
                foreach (var c in categories)
                {
                    d.Add(c.Key, c.Value.ShallowCopy());
                }
                return d;
            }
        }

        ///<summary>
        /// Returns the <c>IEnumerable</c> <see cref="LevelInfo"/>.
        ///</summary>
        ///<returns>A shallow copy of Levels</returns>
        public IEnumerable<LevelInfo> Levels
        {
            get
            {
                // Evaluated lazily, so every enumeration of the result builds fresh LevelInfo
                // objects. Only Name, LevelId, Rooms and UniqueId are carried over, and each room
                // is copied through ShallowCopy into a new ObservableCollection.
                return levels.Select(l => new LevelInfo()
                {
                    Name = l.Name,
                    LevelId = l.LevelId,
                    Rooms = new System.Collections.ObjectModel.ObservableCollection<RoomInfo>(l.Rooms.Select(r => r.ShallowCopy())),
                    UniqueId = l.UniqueId
                });
            }
        }

        /// <summary>
        /// the shallow copy of Rooms.
        /// </summary>
        public List<ISpatialElementItem> Rooms
        {
            // ToList runs at once, unlike Levels, so the copies are made when the property is
            // read, not when the list is walked.
            get { return rooms.Select(s => s.ShallowCopy()).Cast<ISpatialElementItem>().ToList(); }
        }

        /// <summary>
        /// Constructor of a Data Model.
        /// </summary>
        /// <param name="rooms">List of Rooms</param>
        /// <param name="levels">List of Levels</param>
        /// <param name="elementInfos">The <see cref="IElementInfo"/> information dictionary.
        /// The key of the dictionary 
        /// <para>- In case of element type information, the key will be the type id</para>
        /// <para>- In case of material, the key will be the material id</para>
        /// <para>- In case of level, the key will be the level id</para>
        /// </param>
        /// <param name="categories">The categories availible in the model</param>
        public ModelData(List<SpatialElementItem> rooms,
            List<LevelInfo> levels,
            Dictionary<string, List<IElementInfo>> elementInfos,
            Dictionary<int, CategoryInfo> categories)
        {
            // The arguments are stored as given, with no copy, so later changes the caller makes
            // to these collections show through. A null rooms, levels or categories makes the
            // matching getter throw when read, while a null elementInfos is simply returned by
            // ElementInfos.
            this.categories = categories;
            this.elementInfos = elementInfos;
            this.levels = levels;
            this.rooms = rooms;
        }
    }
}
