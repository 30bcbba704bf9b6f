/*
 * Collects boundary-adjacency records for spatial elements and answers queries over them as flat
 * sequences of element ids. Records are appended one at a time through
 * AddSpatialElementAdjacentsBoundaryInfo into a private list. Each query builds, per record, the
 * id sequences for the requested boundary categories and combines them across all records with
 * MergeEnumerables. GetAssocInfos builds on the category-combining overload, resolving each id
 * against a Revit document into an ElementAssocInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils.AssocHandling;

namespace LiveLinkForRevitUtils
{
  public class SpatialElementsBoundaryAdjacency :ISpatialElementsBoundaryAdjacency
  {
    public Dictionary<string,SpatialElementAdjacentsBoundaryInfo> SpatialElementAdjacentsBoundaryInfoMap
    { get; set; }

    /// <summary>
    /// Returns a fresh list on every read, built by Cast and ToList, so adding to or removing from
    /// it leaves the stored records untouched; use AddSpatialElementAdjacentsBoundaryInfo to change
    /// them.
    /// </summary>
    public List<ISpatialElementAdjacentsBoundaryInfo> SpatialElementAdjacentsBoundaryInfos
    {
      get
      {
        return spatialElementAdjacentsBoundaryInfos.Cast<ISpatialElementAdjacentsBoundaryInfo>().ToList();
      }
    }

    /// <summary>
    /// Holds the records in insertion order; every query in this class reads from this list rather
    /// than from the map property.
    /// </summary>
    private readonly List<SpatialElementAdjacentsBoundaryInfo> spatialElementAdjacentsBoundaryInfos=new List<SpatialElementAdjacentsBoundaryInfo>();
    
    public SpatialElementsBoundaryAdjacency()
    {
      spatialElementAdjacentsBoundaryInfos = new List<SpatialElementAdjacentsBoundaryInfo>();


    }


   

    /// <summary>
    /// The record is appended as given, after any earlier records, with no null or duplicate check.
    /// </summary>
    public void AddSpatialElementAdjacentsBoundaryInfo(SpatialElementAdjacentsBoundaryInfo spatialElementAdjacentsBoundaryInfo)
    {
      spatialElementAdjacentsBoundaryInfos.Add(spatialElementAdjacentsBoundaryInfo);
    }

    /// <summary>
    /// For each record, categories are chained in the order ceilings, floors, roofs, walls,
    /// columns, curtain walls, and the outer MergeEnumerables then joins the per-record results in
    /// record order. Windows are inserted after walls only when includeWindows is true; with the
    /// default false they are left out. With no records added, the outer sequence being combined is
    /// empty.
    /// </summary>
    public IEnumerable<ElementId> GetAllAdjacents(bool includeWindows=false)
    {
        IEnumerable<IEnumerable<ElementId>> spatialElementAdjacentsBoundaryEnumerable;
        if (includeWindows)
        {
          spatialElementAdjacentsBoundaryEnumerable= from elements in spatialElementAdjacentsBoundaryInfos
               select
                 ((elements.AdjacentCeilings.MergeEnumerables(elements.AdjacentFloors)
                   .MergeEnumerables(elements.AdjacentRoofs).MergeEnumerables(elements.AdjacentWalls)
                   .MergeEnumerables(elements.AdjacentWindows)).MergeEnumerables(elements.AdjacentColumns)).
                   MergeEnumerables(elements.AdjacentCurtainWalls);
        }
        else
        {
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select
                                                        ((elements.AdjacentCeilings.MergeEnumerables(elements.AdjacentFloors)
                                                          .MergeEnumerables(elements.AdjacentRoofs)
                                                          .MergeEnumerables(elements.AdjacentWalls).MergeEnumerables(elements.AdjacentColumns))).
                                                          MergeEnumerables(elements.AdjacentCurtainWalls);
        }

      return spatialElementAdjacentsBoundaryEnumerable.MergeEnumerables();
    }

    /// <summary>
    /// Selects a single category from each record instead of several; for example, Walls takes only
    /// AdjacentWalls from every record, and the per-record sequences are then combined as in the
    /// other overload. Unlike that overload, windows are reachable here through
    /// SpatialBoundaryType.Windows.
    /// </summary>
    public IEnumerable<ElementId> GetAllAdjacents(SpatialBoundaryType spatialBoundaryType)
    {
      IEnumerable<IEnumerable<ElementId>> spatialElementAdjacentsBoundaryEnumerable;
      switch (spatialBoundaryType)
      {

        case SpatialBoundaryType.Walls:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentWalls;
          break;

        case SpatialBoundaryType.Floors:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentFloors;
          break;

        case SpatialBoundaryType.Ceiling:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentCeilings;
          break;

        case SpatialBoundaryType.Roofs:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentRoofs;
          break;

        case SpatialBoundaryType.Windows:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentWindows;
          break;

        case SpatialBoundaryType.Columns:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentColumns;
          break;

        case SpatialBoundaryType.CurtainWalls:
          spatialElementAdjacentsBoundaryEnumerable = from elements in spatialElementAdjacentsBoundaryInfos
                                                      select elements.AdjacentCurtainWalls;
          break;

        // Any value outside the seven handled cases, including an undefined integer cast to the
        // enum, throws before any record is read.
        default:
          throw new ArgumentOutOfRangeException("spatialBoundaryType");
      }

      return spatialElementAdjacentsBoundaryEnumerable.MergeEnumerables();
    }



    /// <summary>
    /// Calls GetAllAdjacents with its default, so window ids are not included. The select is a
    /// deferred LINQ query: document.GetElement runs once per id only when the caller enumerates
    /// the result. Each info is created with null as its second constructor argument.
    /// </summary>
    public IEnumerable<ElementAssocInfo> GetAssocInfos( Document document)
    {
      var elementAssocInfosEnumerable = from allAdjacents in GetAllAdjacents()
                                        select new ElementAssocInfo(document.GetElement(allAdjacents), null);
      return elementAssocInfosEnumerable;
     
    }
  }
}
