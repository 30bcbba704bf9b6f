/*
 * Keeps highlight markers in the modeling document in step with selection commands that come from
 * Rennetor, and sends picks made in Inventor back to Rennetor as label lists. HighlightSelected
 * records each incoming id by mark type and by a dimension index from 0 to 3. It then maps the
 * id's label through CurrentSelectableEntities to a graphics node, and adds that node to or
 * removes it from the matching colored highlight set and the selecter's selected entities.
 * AttachPickEvents, DetachPickEvents and the reattach methods start and stop picking on the
 * EntitiesSelecter according to the graphics render mode, and a one-shot timer repeats the
 * reattach about a second later. The m_isHighligthing flag makes SelectSetChanged ignore changes
 * made while highlighting, and m_isUpdatingRennetorSelections, while true, stops both methods.
 */
using Rennetor.FendaTix.AddIn;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Rennetor.InventorOneWindowAddIn.Graphics;
using Inventor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using Rennetor.InventorOneWindowAddIn.Common;

namespace Rennetor.InventorOneWindowAddIn
{
    /// <summary>
    /// Handles the selection for Rennetor and places the right markers depending on the per dimension selection from Rennetor
    /// </summary>
    class SelectionHandler
    {
        #region Fields
        public delegate Boolean GeomSelectionActivatedHandler(InteractionGraphics interactionGraphics, List<SelectionFilterEnum> selectionFilterEnums);
        /// <summary>
        /// Defines the selection filters acceptable by CSLiveLink
        /// </summary>
        private List<SelectionFilterEnum> m_invSelectionTypes = new List<SelectionFilterEnum> {
            SelectionFilterEnum.kPartVertexFilter,
            SelectionFilterEnum.kPartEdgeFilter,
            SelectionFilterEnum.kPartFaceFilter,
            SelectionFilterEnum.kPartBodyFilter
        };

        /// <summary>
        /// Filters used for Geom picking until ChangeSelectionFilter is called; that method
        /// replaces this list with the chosen per-dimension filter plus the same fixed numeric
        /// filter value kept here.
        /// </summary>
        private List<SelectionFilterEnum> m_currentSelectionfilters = new List<SelectionFilterEnum> {
            SelectionFilterEnum.kPartBodyFilter,
            (SelectionFilterEnum)18436
        };

        private Dictionary<String, Object> m_geometryMapping = new Dictionary<string, object>();
        /// <summary>
        /// Raised through ActivateInteractiveSelectionGraphics; the handler's Boolean result
        /// becomes that method's return value.
        /// </summary>
        public event GeomSelectionActivatedHandler GeomSelectionActivated;
        
        Inventor.Application m_invApplication;

        /// <summary>
        /// Private field to create HightlightSets of one specific Color. 
        /// </summary>
        private Inventor.Color m_highlightColor;

        /// <summary>
        /// Dictionary to manage several HighlightSets per Document.
        /// </summary>
        private Dictionary<MgdMarkType, HighlightSet> m_highlightSets;
        
        /// <summary>
        /// Maps a label, made of one prefix letter (p, e, b or d) and a 1-based number, to the
        /// integer id that GraphicsHandler.GetGraphicsNode resolves; HighlightSelected,
        /// SelectGeomEntities and IsPickable all read labels in this form.
        /// </summary>
        internal Dictionary<string, int> CurrentSelectableEntities { get; private set; }
        /// <summary>
        /// One-shot timer that repeats the results pick reattach; it is created disabled and is
        /// armed by ReattachPostMouseEvents.
        /// </summary>
        private TimerCallback postDelayedAttachMouseCallback;
        internal System.Threading.Timer postDelayedAttachMouseTimer;

        /// <summary>
        /// Field that stores the Dimension in which Selections can be made.
        /// </summary>
        private int m_selectionDimension;

        /// <summary>
        /// Set for the duration of HighlightSelected's main body so that SelectSetChanged ignores
        /// select set changes caused by the highlighting itself.
        /// </summary>
        private bool m_isHighligthing;
        /// <summary>
        /// While true, HighlightSelected and SelectSetChanged both return at once;
        /// SelectGeomEntities resets it to false when it finishes.
        /// </summary>
        private bool m_isUpdatingRennetorSelections;
        /// <summary>
        /// Document that owns the current highlight sets; HighlightSelected compares it with the
        /// modeling document to decide when to rebuild them.
        /// </summary>
        private Document m_highlightedDocument;

        /// <summary>
        /// Dictionary containing a list of HashSets( for each dimension) of entities highlighted in Rennetor.
        /// </summary>

        private Dictionary<MgdMarkType, HashSet<int>[]> m_highlightedEntities;


        /// <summary>
        /// Created once in the constructor with a reference back to this handler; it runs the
        /// picking, interaction and selection events used throughout this class.
        /// </summary>
        internal EntitiesSelecter m_entitiesSelecter;
        private readonly FileHandler m_fileHandler;
        private readonly EmbeddedControlsHandler m_embeddedControlsHandler;
        /// <summary>
        /// Render mode for which pick events were last attached; AttachPickEvents compares it with
        /// the graphics handler's current mode to detect a switch.
        /// </summary>
        private GraphicsHandler.RenderMode m_currentMousePickContext;
        private readonly RibbonHandler m_ribbonHandler;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the selecter, the per-mark-type id records and the disabled reattach timer;
        /// highlight sets are not created here but on the first HighlightSelected call for a
        /// document.
        /// </summary>
        public SelectionHandler(Inventor.Application invApplication, FileHandler fileHandler, EmbeddedControlsHandler embeddedControlsHandler, RibbonHandler ribbonHandler)
        {
            CurrentGeomId = -1;
            m_invApplication = invApplication;
            m_highlightColor = m_invApplication.TransientObjects.CreateColor(125, 125, 0, 1);
            m_entitiesSelecter = new EntitiesSelecter(m_invApplication, this);
            m_fileHandler = fileHandler;
            m_embeddedControlsHandler = embeddedControlsHandler;
            m_ribbonHandler = ribbonHandler;
            CurrentSelectableEntities = new Dictionary<string, int>();
            m_highlightedEntities = new Dictionary<MgdMarkType, HashSet<int>[]>();
            // Every mark type gets four id sets, one per dimension index 0 to 3, matching the four
            // entries of m_invSelectionTypes and the prefix mapping in IsPickable (p 0, e 1, b 2,
            // d 3); HighlightSelected indexes them with changedDomain, so a domain outside 0 to 3
            // throws.
            foreach(MgdMarkType type in Enum.GetValues(typeof(MgdMarkType)))
            {
                m_highlightedEntities.Add(type, new HashSet<int>[4] { new HashSet<int>(), new HashSet<int>(), new HashSet<int>(), new HashSet<int>() });
            }
            postDelayedAttachMouseCallback = new TimerCallback(DelayedReattachPostMouseEvents);
            // A due time and period of -1 create the timer disabled; ReattachPostMouseEvents later
            // arms it for a single tick.
            postDelayedAttachMouseTimer = new System.Threading.Timer(postDelayedAttachMouseCallback, null, -1, -1);
        }
        #endregion

        #region Properties
        public string DesktopTag { get; set; }
        public GraphicsHandler GraphicsHandler { get; set; }
        public long CurrentGeomId { get; set; }

        /// <summary>
        /// Asks the ribbon handler on every read, so the value reflects the current ribbon state
        /// and is not cached.
        /// </summary>
        public bool IsAnalyzeEnvironment
        {
            get
            {
                return m_ribbonHandler.IsAnalyzeEnvironmentActive();
            }
        }
        #endregion

        #region Custom methods
        internal void ClearGeometryMapping()
        {
            if (m_geometryMapping != null)
            {
                m_geometryMapping.Clear();
            }
        }

        /// <summary>
        /// Records whether AttachPickEvents has started picking for the current render mode;
        /// DetachPickEvents and a render mode switch clear it.
        /// </summary>
        private bool m_mouseListenerAttached = false;
        public void AttachPickEvents(double scaleFactor)
        {
            // When the render mode has changed since the last attach, picking for the old mode is
            // stopped and the flag is cleared, so the block below attaches for the new mode.
            if (GraphicsHandler != null && m_currentMousePickContext != GraphicsHandler.m_currentRenderMode)
            {
                m_currentMousePickContext = GraphicsHandler.m_currentRenderMode;
                m_entitiesSelecter.StopPostProcClicking();
                m_mouseListenerAttached = false;
            }

            if (!m_mouseListenerAttached)
            {
                // The scale factor is passed on every attach attempt, even when GraphicsHandler is
                // null and nothing gets attached.
                m_entitiesSelecter.SetResultsScaleFactor(scaleFactor);
                if (GraphicsHandler != null)
                {
                    if (GraphicsHandler.m_currentRenderMode == GraphicsHandler.RenderMode.Results)
                    {
                        //Attach map-able entities only in the case of results mode. In other modes selection is made from the 2D graphics window.
                        m_entitiesSelecter.BeginPostProcClicking();
                        m_mouseListenerAttached = true;
                    }
                    // Geom mode uses filtered entity selection with the current filters instead of
                    // post-processing clicks; any other render mode leaves the flag false, so a
                    // later call tries again.
                    if (GraphicsHandler.m_currentRenderMode == GraphicsHandler.RenderMode.Geom)
                    {
                        m_entitiesSelecter.SelectEntities(m_currentSelectionfilters);
                        m_mouseListenerAttached = true;
                    }
                }
            }
        }

        public void DetachPickEvents()
        {
            // Stops picking only when AttachPickEvents recorded an attach; StopPostProcClicking is
            // called whether the attach was made in Results or Geom mode.
            if (m_mouseListenerAttached)
            {
                m_entitiesSelecter.StopPostProcClicking();
                m_mouseListenerAttached = false;
            }
        }

        public void EndPostInteractionEvent()
        {
            // Does nothing when no selecter exists.
            if (m_entitiesSelecter != null)
            {
                m_entitiesSelecter.EndInteractionEvent();
            }
        }

        //In some cases the InteractionEvent pick mechanism stops working. Hence it is necessary to restart the interaction to make it work.
        internal void ReattachInteractionEvent()
        {
            // When called from another thread, Invoke runs the reattach synchronously on the
            // thread that owns the tab control.
            if(m_embeddedControlsHandler.OptionalViewsTabControl.InvokeRequired)
            {
                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(new MethodInvoker(ReattachPostMouseEvents));
                return;
            }
            ReattachPostMouseEvents();
        }

        /// <summary>
        /// Reattaches mouse events in results mode when results tab is reentered
        /// </summary>
        public void ReattachPostMouseEvents()
        {
            if (m_entitiesSelecter != null)
            {
                m_entitiesSelecter.AttachResultsPickEvents();
            }
            // Arms the timer for one tick after 1000 ms, so DelayedReattachPostMouseEvents repeats
            // the attach about a second after this immediate one; calling again before the tick
            // fires pushes it back.
            postDelayedAttachMouseTimer.Change(1000, -1);
        }

        public void DelayedReattachPostMouseEvents(Object stateInfo)
        {
            // Disarms the timer first so that this callback runs once per arming; it runs on a
            // thread pool thread, which is why the attach below is invoked on the tab control's
            // thread.
            postDelayedAttachMouseTimer.Change(-1, -1);
            if (m_entitiesSelecter == null)
            {
                return;
            }
            if(m_embeddedControlsHandler.OptionalViewsTabControl.InvokeRequired)
            {
                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(new MethodInvoker(() => m_entitiesSelecter.AttachResultsPickEvents()));
                return;
            }
            m_entitiesSelecter.AttachResultsPickEvents();
        }

        public void ReinitializeAndStartPostIteractionEvent()
        {
            if(m_entitiesSelecter != null)
            {
                // Reinitialization comes before Start, and m_interactionEvent is read only
                // afterwards, so Start acts on whatever instance the reinitialization leaves.
                m_entitiesSelecter.ReinitInteractionEvent();
                m_entitiesSelecter.m_interactionEvent.Start();
            }
        }
        /// <summary>
        /// Clears the highlighted entities of all types.
        /// </summary>
        private void ClearSelection()
        {
            // Highlight sets exist only after HighlightSelected has created them for a document,
            // so nothing is cleared before the first highlight; the nine keys here are the nine
            // created in CreateNewHighlightSets.
            if (m_highlightSets != null)
            {
                m_highlightSets[MgdMarkType.mgdMTBoundary].Clear();
                m_highlightSets[MgdMarkType.mgdMTAcousticBoundary].Clear();
                m_highlightSets[MgdMarkType.mgdMTEdge].Clear();
                m_highlightSets[MgdMarkType.mgdMTPoint].Clear();
                m_highlightSets[MgdMarkType.MGD_MarkSelected].Clear();
                m_highlightSets[MgdMarkType.mgdMTDisabledPoint].Clear();
                m_highlightSets[MgdMarkType.mgdMTDisabledEdge].Clear();
                m_highlightSets[MgdMarkType.mgdMTDisabledBoundary].Clear();
                m_highlightSets[MgdMarkType.mgdMTDisabledAcousticBoundary].Clear();
            }

            // Also resets the selected entities held by the selecter's select events, when those
            // events exist.
            if (m_entitiesSelecter.m_selectEvents != null)
            {
                m_entitiesSelecter.m_selectEvents.ResetSelections();
            }
        }

        /// <summary>
        /// Creates new highlight sets of particular colors and stores in a dictionary, every time a new document is activated.
        /// </summary>
        private void CreateNewHighlightSets()
        {
            // A new dictionary replaces the previous one, so the sets made on the earlier document
            // can no longer be reached from here.
            m_highlightSets = new Dictionary<MgdMarkType, HighlightSet>();

            //Default selection marker
            m_highlightSets.Add(MgdMarkType.mgdMTBoundary, m_highlightedDocument.CreateHighlightSet());

            //CSLiveLink specific selection markers
            m_highlightSets.Add(MgdMarkType.mgdMTAcousticBoundary, m_highlightedDocument.CreateHighlightSet());
            m_highlightSets.Add(MgdMarkType.mgdMTEdge, m_highlightedDocument.CreateHighlightSet());
            m_highlightSets.Add(MgdMarkType.mgdMTPoint, m_highlightedDocument.CreateHighlightSet());
            m_highlightSets.Add(MgdMarkType.MGD_MarkSelected, m_highlightedDocument.CreateHighlightSet());

            //Disabled feature selection markers
            m_highlightSets.Add(MgdMarkType.mgdMTDisabledPoint, m_highlightedDocument.CreateHighlightSet());
            m_highlightSets.Add(MgdMarkType.mgdMTDisabledEdge, m_highlightedDocument.CreateHighlightSet());
            m_highlightSets.Add(MgdMarkType.mgdMTDisabledBoundary, m_highlightedDocument.CreateHighlightSet());
            m_highlightSets.Add(MgdMarkType.mgdMTDisabledAcousticBoundary, m_highlightedDocument.CreateHighlightSet());

            //set colors of the selection markers. This ensures that no other selection marker other than "mgdMTBoundary" is used
            m_highlightSets[MgdMarkType.mgdMTAcousticBoundary].Color = m_invApplication.TransientObjects.CreateColor(69, 239, 69, 0.5);
            m_highlightSets[MgdMarkType.mgdMTEdge].Color = m_invApplication.TransientObjects.CreateColor(75, 75, 237, 0.5);
            m_highlightSets[MgdMarkType.mgdMTPoint].Color = m_invApplication.TransientObjects.CreateColor(239, 59, 59, 0.5);
            m_highlightSets[MgdMarkType.MGD_MarkSelected].Color = m_invApplication.TransientObjects.CreateColor(239, 59, 59, 0.5);
            m_highlightSets[MgdMarkType.mgdMTDisabledPoint].Color = m_invApplication.TransientObjects.CreateColor(250, 222, 87, 0.5);
            m_highlightSets[MgdMarkType.mgdMTDisabledEdge].Color = m_invApplication.TransientObjects.CreateColor(255, 148, 255, 0.5);
            m_highlightSets[MgdMarkType.mgdMTDisabledBoundary].Color = m_invApplication.TransientObjects.CreateColor(247, 147, 30, 0.5);
            m_highlightSets[MgdMarkType.mgdMTDisabledAcousticBoundary].Color = m_invApplication.TransientObjects.CreateColor(247, 147, 30, 0.5);
        }

        /// <summary>
        /// Checks if any disabled features are present in the selection, i.e. in the head geom
        /// </summary>
        /// <returns></returns>
        private bool DisabledFeaturesPresent()
        {
            // Scans the four dimension indexes for a recorded id under any of the four disabled
            // mark types and stops at the first non-empty set; it reads the ids recorded in
            // m_highlightedEntities, not what is currently drawn.
            for (int i = 0; i < 4; i++)
            {
                if (m_highlightedEntities[MgdMarkType.mgdMTDisabledBoundary][i].Count > 0)
                {
                    return true;
                }
                if (m_highlightedEntities[MgdMarkType.mgdMTDisabledEdge][i].Count > 0)
                {
                    return true;
                }
                if (m_highlightedEntities[MgdMarkType.mgdMTDisabledPoint][i].Count > 0)
                {
                    return true;
                }
                if (m_highlightedEntities[MgdMarkType.mgdMTDisabledAcousticBoundary][i].Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Place highlight markers based on RennetorFendaTix's selection comands.
        /// </summary>
        /// <param name="type">The kind of highlighting marker to be used</param>
        /// <param name="partIds">The parts to be highlighted</param>
        protected internal void HighlightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll)
        {
            // Rennetor highlight commands are ignored entirely while results picking is enabled.
            if (m_entitiesSelecter.ResultsPickingEnabled)
            {
                return;
            }
            //ClearAll is only set to true when selection filter is changed from Rennetor side
            if (clearAll)
            {
                // A changedDomain of -1 clears all nine highlight sets; any other value clears
                // only the set for this type, which must then be a key of m_highlightSets, because
                // this lookup is outside the try block. In both cases the selecter's selections
                // are reset and the ids recorded in m_highlightedEntities are left unchanged.
                if (changedDomain == -1)
                {
                    ClearSelection();
                    return;
                }
                else
                {
                    if (m_highlightSets != null)
                    {
                        m_highlightSets[(MgdMarkType)type].Clear();
                    }
                    if (m_entitiesSelecter.m_selectEvents != null)
                    {
                        m_entitiesSelecter.m_selectEvents.ResetSelections();
                    }
                    return;
                }
            }
            try
            {
                // Returning here still runs the finally block, which clears m_isHighligthing.
                if (m_isUpdatingRennetorSelections)
                {
                    return;
                }
                //Stop other methods from executing that change the selection set in a drastically manner. 
                m_isHighligthing = true;
                // Filters are reapplied when any part of the interaction graphics chain is missing
                // or its preview graphics are empty; when the preview graphics already hold items,
                // the current selection is left running.
                if (m_currentSelectionfilters != null)
                {
                    //When the selection changes in Rennetor, there is possibility that selections in Inventor also changes at the same time.
                    //This method ensures that selections in Inventor are not forgotten when selections are changed from Rennetor side.
                    if (m_entitiesSelecter.InteractionEvents != null && m_entitiesSelecter.InteractionEvents.InteractionGraphics != null && 
                        m_entitiesSelecter.InteractionEvents.InteractionGraphics.PreviewClientGraphics != null)
                    {
                        if (m_entitiesSelecter.InteractionEvents.InteractionGraphics.PreviewClientGraphics.Count == 0)
                        {
                            m_entitiesSelecter.SelectEntities(m_currentSelectionfilters);
                        }
                    }
                    else
                    {
                        m_entitiesSelecter.SelectEntities(m_currentSelectionfilters);
                    }
                }
                //some functionality requires that selection coloring be per document. Rennetor does not have such provision and hence has to be simulated. 
                if (m_highlightedDocument == null || m_highlightedDocument != m_fileHandler.ModelingDocument)
                {
                    m_highlightedDocument = m_fileHandler.ModelingDocument;
                    CreateNewHighlightSets();
                }
                // The type must be one of the nine mark types that have a highlight set; any other
                // value leads to a KeyNotFoundException, which the catch below logs.
                MgdMarkType enumtype = (MgdMarkType)type;
                string rennetorLabel = "";
                //flag signifies whether to add highlighting markers or to remove them.
                if (flag == true)
                {
                    foreach (int id in partIds)
                    {
                        // Every id is recorded, including MGD_MarkSelected ids, which are only
                        // recorded and never drawn here; those records later steer the acoustic
                        // boundary branch and IsPickable.
                        m_highlightedEntities[enumtype][changedDomain].Add(id);
                        if (enumtype != MgdMarkType.MGD_MarkSelected)
                        {
                            // Ids are zero-based while labels are one-based: id 4 in domain 1
                            // becomes that domain's label prefix followed by 5, and that label is
                            // looked up in CurrentSelectableEntities.
                            rennetorLabel = Utils.GetRennetorLabelFromDim(changedDomain) + (id + 1);
                            GraphicsNode graphicsNode = null;
                            if (m_entitiesSelecter.InteractionEvents != null)
                            {
                                if (CurrentSelectableEntities.ContainsKey(rennetorLabel))
                                {
                                    graphicsNode = GraphicsHandler.GetGraphicsNode(CurrentSelectableEntities[rennetorLabel], m_entitiesSelecter.InteractionEvents.InteractionGraphics);
                                }
                            }
                            // Unmapped labels, missing interaction events and nodes that are not
                            // selectable are skipped, but the id stays recorded.
                            if (graphicsNode != null && graphicsNode.Selectable)
                            {
                                //The head geometry will always have disabled features in display. This was done to ensure the disabled boundarires don't interfere when
                                //normal boundary selection are made, as such the doabled faces are shown in different selection mode markers. However, if a disabled boundary
                                //feature is selected in Rennetor, the entire head geometry is also shown, i.e. when selecting the disabled boundaries, all the entities in the
                                //view turn to disabled features color. To avoid this a check has been put in that when a disabled feature id detected, all the other features in
                                //are deselected.
                                if (enumtype == MgdMarkType.mgdMTEdge && DisabledFeaturesPresent())
                                {
                                    m_highlightSets[MgdMarkType.mgdMTDisabledBoundary].Clear();
                                    m_highlightSets[MgdMarkType.mgdMTDisabledEdge].Clear();
                                    m_highlightSets[MgdMarkType.mgdMTDisabledPoint].Clear();
                                    m_highlightSets[MgdMarkType.mgdMTDisabledAcousticBoundary].Clear();
                                    m_entitiesSelecter.m_selectEvents.ResetSelections();
                                }

                                //check if an already selected edge(red edge marker) is being selected again from Rennetor Side.
                                if ((enumtype != MgdMarkType.mgdMTAcousticBoundary) && m_highlightedEntities[MgdMarkType.MGD_MarkSelected][changedDomain].Contains(id))
                                {
                                    m_entitiesSelecter.m_selectEvents.RemoveFromSelectedEntities(graphicsNode);
                                }
                                else
                                {
                                    m_entitiesSelecter.m_selectEvents.AddToSelectedEntities(graphicsNode);

                                    //The red edge marker takes priority over the blue edge marker. Hence, if a currently selected red edge is reselected, this reselection
                                    //should not reassume initial color(blue edge mark).
                                    if (enumtype == MgdMarkType.mgdMTAcousticBoundary)
                                    {
                                        // The node leaves the edge set, then joins the selected
                                        // set if its id is recorded as MGD_MarkSelected, and
                                        // otherwise joins the acoustic boundary set.
                                        m_highlightSets[MgdMarkType.mgdMTEdge].Remove(graphicsNode);
                                        if (m_highlightedEntities[MgdMarkType.MGD_MarkSelected][changedDomain].Contains(id))
                                        {
                                            m_highlightSets[MgdMarkType.MGD_MarkSelected].AddItem(graphicsNode);
                                        }
                                        else
                                        {
                                            m_highlightSets[enumtype].AddItem(graphicsNode);
                                        }
                                    }
                                    else
                                    {
                                        m_highlightSets[enumtype].AddItem(graphicsNode);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Removal does not check Selectable, so any mapped node can lose its markers.
                    foreach (int id in partIds)
                    {
                        // The id leaves this type's record first, so the scan below sees only the
                        // other mark types that still hold it in this domain.
                        m_highlightedEntities[enumtype][changedDomain].Remove(id);
                        rennetorLabel = Utils.GetRennetorLabelFromDim(changedDomain) + (id + 1);
                        GraphicsNode graphicsNode = null;
                        if (m_entitiesSelecter.InteractionEvents != null)
                        {
                            if (CurrentSelectableEntities.ContainsKey(rennetorLabel))
                            {
                                graphicsNode = GraphicsHandler.GetGraphicsNode(CurrentSelectableEntities[rennetorLabel], m_entitiesSelecter.InteractionEvents.InteractionGraphics);
                            }
                        }
                        if (graphicsNode != null)
                        {
                            // Stays true only when no mark type still records the id in this
                            // domain, and then the node is also removed from the selected
                            // entities. Example: removing acoustic boundary id 4 from domain 1
                            // while the edge record still holds 4 sets it to false, and the branch
                            // below puts the node back into the edge set.
                            bool isInAnyColorHighlighter = true;
                            //this check is to ensure that if the id exists in any other selections mode its selection marker does not disappear.
                            foreach (MgdMarkType markType in Enum.GetValues(typeof(MgdMarkType)))
                            {
                                if (m_highlightedEntities[markType][changedDomain].Contains(id))
                                {
                                    isInAnyColorHighlighter = false;
                                    break;
                                }
                            }
                            // The node always leaves this type's highlight set, whichever branch
                            // follows.
                            m_highlightSets[(MgdMarkType)type].Remove(graphicsNode);
                            if (isInAnyColorHighlighter)
                            {
                                { m_entitiesSelecter.m_selectEvents.RemoveFromSelectedEntities(graphicsNode); }
                            }
                            else
                            {
                                // Removing an edge while the acoustic boundary record still holds
                                // the id also takes the node out of the acoustic boundary set.
                                if (enumtype == MgdMarkType.mgdMTEdge && m_highlightedEntities[MgdMarkType.mgdMTAcousticBoundary][changedDomain].Contains(id))
                                {
                                    m_highlightSets[MgdMarkType.mgdMTAcousticBoundary].Remove(graphicsNode);
                                }
                                if (enumtype == MgdMarkType.mgdMTAcousticBoundary && m_highlightedEntities[MgdMarkType.mgdMTEdge][changedDomain].Contains(id))
                                {
                                    m_highlightSets[MgdMarkType.mgdMTEdge].AddItem(graphicsNode);
                                }

                                // Dropping a disabled boundary, edge or point marker restores the
                                // edge marker when the id is still recorded as an edge; the
                                // disabled acoustic boundary type is not part of this check.
                                if (enumtype == MgdMarkType.mgdMTDisabledBoundary || enumtype == MgdMarkType.mgdMTDisabledEdge || enumtype == MgdMarkType.mgdMTDisabledPoint)
                                {
                                    if (m_highlightedEntities[MgdMarkType.mgdMTEdge][changedDomain].Contains(id))
                                    {
                                        m_highlightSets[MgdMarkType.mgdMTEdge].AddItem(graphicsNode);
                                    }
                                }

                                //the check if graphicsNode was highlighted by the red edge marker from Rennetor side and to convert it back to blue edge marker and also
                                //change the GraphicsNode Property accordingly.
                                if (enumtype == MgdMarkType.mgdMTAcousticBoundary && m_highlightedEntities[MgdMarkType.MGD_MarkSelected][changedDomain].Contains(id))
                                {
                                    m_highlightSets[MgdMarkType.MGD_MarkSelected].Remove(graphicsNode);
                                    m_entitiesSelecter.m_selectEvents.RemoveFromSelectedEntities(graphicsNode);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, such as a domain outside 0 to 3 or an unknown mark type, are logged
                // and not rethrown.
                LogHandler.LogException(ex);
            }
            finally
            {
                m_isHighligthing = false;
            }
        }

        internal void SelectSetChanged(Document document)
        {
            // Select set changes that arrive while HighlightSelected is drawing, or while Rennetor
            // selections are being updated, are ignored so that the two directions do not feed
            // back into each other.
            if (m_isHighligthing || m_isUpdatingRennetorSelections)
            {
                return;
            }
            List<String> gotSelection = new List<string>();
            // Only GraphicsNode entries are considered; their display names are gathered in a
            // local list, and other object types and null entries are passed over.
            foreach( object selection in document.SelectSet)
            {
                if (selection != null)
                {
                    ObjectTypeEnum objectType = Utils.GetInventorObjectTypeEnum(selection);
                    switch(objectType)
                    {
                        case ObjectTypeEnum.kGraphicsNodeObject:
                            GraphicsNode node = selection as GraphicsNode;
                            if (node != null)
                            {
                                gotSelection.Add(node.DisplayName);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// changes the selection filters according to Rennetor
        /// </summary>
        /// <param name="selectionFilter"></param>
        internal void ChangeSelectionFilter(int selectionFilter)
        {
            // Negative dimensions are ignored. The value indexes m_invSelectionTypes (0 vertex, 1
            // edge, 2 face, 3 body), so 4 or more throws inside the try and is logged, after
            // m_selectionDimension has already taken the new value.
            if (selectionFilter < 0)
            {
                return;
            }
            try
            {
                m_selectionDimension = selectionFilter;
                Document document = m_fileHandler.ModelingDocument;
                // Without a modeling document the stored dimension changes but the filters stay as
                // they were.
                if (document == null)
                {
                    return;
                }
                // The document is activated before the filters are applied.
                document.Activate();
                SelectionFilterEnum selectionFilterEnum = m_invSelectionTypes[m_selectionDimension];
                // Example: selectionFilter 2 gives a list of kPartFaceFilter plus the fixed
                // numeric filter value; this list replaces m_currentSelectionfilters, so later
                // attaches and highlights reuse it.
                List<SelectionFilterEnum> tempSelectionFilters = new List<SelectionFilterEnum>();
                tempSelectionFilters.Add(selectionFilterEnum);
                tempSelectionFilters.Add((SelectionFilterEnum)18436);
                m_currentSelectionfilters = tempSelectionFilters;
                m_entitiesSelecter.SelectEntities(tempSelectionFilters);
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Selects a list of entities at a time.
        /// </summary>
        /// <param name="selectedMeshEntities">List of mesh entities that should be selected</param>
        public void SelectGeomEntities(List<int> selectedMeshEntities, bool select, bool clearBeforeSelecting = false)
        {
            try
            {
                StringBuilder allSelections = new StringBuilder();
                StringBuilder edgeSelections = new StringBuilder();
                StringBuilder boundarySelections = new StringBuilder();
                StringBuilder pointSelections = new StringBuilder();
                // Each key whose mapped id is in the list is routed by its prefix letter, with the
                // letter removed and a space appended. Example: keys b3 and e7 mapped to ids 10
                // and 11, with a list of [10, 11], give boundary text "3 " and edge text "7 ".
                // Keys starting with p fill allSelections, keys starting with d fill
                // pointSelections, and keys with other prefixes are dropped.
                foreach (KeyValuePair<string, int> pair in CurrentSelectableEntities)
                {
                    if (selectedMeshEntities.Contains(pair.Value))
                    {
                        if (pair.Key.StartsWith("b"))
                        {
                            boundarySelections.Append(pair.Key.Remove(0, 1) + " ");
                        }
                        if (pair.Key.StartsWith("e"))
                        {
                            edgeSelections.Append(pair.Key.Remove(0, 1) + " ");
                        }
                        if (pair.Key.StartsWith("p"))
                        {
                            allSelections.Append(pair.Key.Remove(0, 1) + " ");
                        }
                        if (pair.Key.StartsWith("d"))
                        {
                            pointSelections.Append(pair.Key.Remove(0, 1) + " ");
                        }
                    }
                }
                // The four strings go to SetSelection in prefix order p, e, b, d; the select flag
                // is passed through and the last argument is fixed to false.
                FendaTix.AddIn.CsCommands.SetSelection(allSelections.ToString(), edgeSelections.ToString(), boundarySelections.ToString(), pointSelections.ToString(), select, false);
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
            finally
            {
                // Cleared whether SetSelection succeeded or threw.
                m_isUpdatingRennetorSelections = false;
            }
            
        }

        public bool ActivateInteractiveSelectionGraphics(InteractionGraphics interactionGraphics, List<SelectionFilterEnum> selectionFilterEnums)
        {
            // Returns false without raising the event when nothing is subscribed or the graphics
            // are null; with several subscribers, the last handler's result is returned.
            return GeomSelectionActivated != null && interactionGraphics != null && GeomSelectionActivated(interactionGraphics, selectionFilterEnums);
        }

        internal bool IsPickable(int Id)
        {
            // Finds the first label mapped to Id that has a known prefix, and turns it into a
            // dimension index (p 0, e 1, b 2, d 3) and its one-based number; int.Parse throws if
            // the rest of the label is not a number.
            int tempType = -1;
            int tempLabel = -1;
            foreach (KeyValuePair<String, int> pair in CurrentSelectableEntities)
            {
                if (Id == pair.Value)
                {
                    if (pair.Key.StartsWith("b"))
                    {
                        tempType = 2;
                    }
                    else if (pair.Key.StartsWith("e"))
                    {
                        tempType = 1;
                    }
                    else if (pair.Key.StartsWith("p"))
                    {
                        tempType = 0;
                    }
                    else if (pair.Key.StartsWith("d"))
                    {
                        tempType = 3;
                    }
                    if (tempType != -1)
                    {
                        tempLabel = int.Parse(pair.Key.Substring(1));
                        break;
                    }
                }
            }
            // Ids with no label of a known prefix are not pickable.
            if (tempType == -1)
            {
                return false;
            }
            // Example: key e5 mapped to Id 42 gives dimension 1 and number 5, so Id 42 is
            // unpickable when zero-based id 4 is recorded as MGD_MarkSelected in dimension 1.
            if (m_highlightedEntities[MgdMarkType.MGD_MarkSelected][tempType].Contains(tempLabel - 1))
            {
                return false;
            }
            return true;
        }
    }
}
