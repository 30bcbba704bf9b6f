/*
 * Runs an Inventor interaction session in one of two modes: selecting entities drawn as graphics
 * nodes, or clicking points on post-processing results. SelectEntities and BeginPostProcClicking
 * each set the mode flag, call ReinitInteractionEvent, set status bar text and start the session.
 * AttachEvents and DetachEvents read the static ResultsPickingEnabled flag to choose which handler
 * set to wire. Selection callbacks collect GraphicsNode ids and pass them to the SelectionHandler.
 * Result clicks are turned into a line of sight, divided by the factor given to
 * SetResultsScaleFactor, and sent to CsCommands.
 */
using Rennetor.InventorOneWindowAddIn.Common;
using System;
using System.Collections.Generic;
using System.Text;
using Inventor;
using Rennetor.InventorOneWindowAddIn;

namespace Rennetor.InventorOneWindowAddIn
{
    internal partial class EntitiesSelecter 
    {
        /// <summary>
        /// Static, so every EntitiesSelecter shares one mode flag and it outlives any single
        /// instance; the click handler reads it directly rather than through the property.
        /// </summary>
        static bool m_resultPickingEnabled = false;
        public enum InteractionEventMode { EntitiesSelection, ResultsPicking };
        public InteractionEventMode InteractionMode { get; set; }

        Application m_invApplication;
        
        SelectionHandler m_selectionHandler;

        public EntitiesSelecter(Application application, SelectionHandler selectionHandler)
        {
            m_invApplication = application;
            m_selectionHandler = selectionHandler;
        }

        public bool ResultsPickingEnabled
        {
            get
            {
                return m_resultPickingEnabled;
            }
            private set
            { 
                m_resultPickingEnabled = value; 
            }
        }
        /// <summary>
        /// Which handler set gets attached depends on the flag at call time, so both entry points
        /// set the flag before calling ReinitInteractionEvent.
        /// </summary>
        public void AttachEvents()
        {
            if(ResultsPickingEnabled)
                AttachResultsPickEvents();
            else
                AttachSeletionEvents();
        }

        /// <summary>
        /// The flag must not change between AttachEvents and DetachEvents, or the handler set
        /// removed will not match the one attached.
        /// </summary>
        public void DetachEvents()
        {
            if(ResultsPickingEnabled)
                DetachResultsPickEvents();
            else
                DetachSelectionEvents();
        }

        /// <summary>
        /// The active interaction session; null when none is running, and cleared by
        /// EndInteractionEvent and OnTerminate.
        /// </summary>
        internal Inventor.InteractionEvents m_interactionEvent;
        internal SelectEvents m_selectEvents;

        /// <summary>
        /// Filter list from the latest SelectEntities call; OnPreSelect refines highlighting only
        /// once this is non-null.
        /// </summary>
        List<SelectionFilterEnum> m_currentSelectionFilterEnums;
       
        static Matrix scalingMatrix = null;
        /// <summary>
        /// Divisor applied to every coordinate sent for a result click; it stays 0 until
        /// SetResultsScaleFactor is called.
        /// </summary>
        internal double scalingFactor = 0;

        static Matrix2d scalingMatrix2d = null;

        /// <summary>
        /// Builds diagonal scaling matrices from the reciprocal, e.g. a factor of 10 puts 0.1 on
        /// each diagonal cell. The matrices are static, so they are shared by all instances.
        /// </summary>
        public void SetResultsScaleFactor(double scaleFactor)
        {
            this.scalingFactor = scaleFactor;

            //Create a transform..
           scalingMatrix = m_invApplication.TransientGeometry.CreateMatrix();
            scalingMatrix.set_Cell(1, 1, 1/scaleFactor);
            scalingMatrix.set_Cell(2, 2, 1 / scaleFactor);
            scalingMatrix.set_Cell(3, 3, 1 / scaleFactor);

            scalingMatrix2d = m_invApplication.TransientGeometry.CreateMatrix2d();
            scalingMatrix2d.set_Cell(1, 1, 1 / scaleFactor);
            scalingMatrix2d.set_Cell(2, 2, 1 / scaleFactor);     
        }

        private void MouseEvents_OnMouseMove(MouseButtonEnum Button, ShiftStateEnum ShiftKeys, Point ModelPosition, Point2d ViewPosition, View View)
        {   
        }

        private DateTime lastResultClick = DateTime.Now;
        private void ResultsPickEvents_OnMouseClick(MouseButtonEnum button, ShiftStateEnum shiftkeys, Point modelposition, Point2d viewposition, View view)
        {
            // Only left clicks count, and only while result picking is on.
            if (button != MouseButtonEnum.kLeftMouseButton || !m_resultPickingEnabled)
                return;

            // DateTime ticks are 100 ns, so 1,000,000 ticks is the threshold. Clicks 50 ms apart
            // differ by 500,000 ticks, so the second is dropped; the timestamp updates only for
            // accepted clicks.
            if ((DateTime.Now.Ticks - lastResultClick.Ticks) < 1000000)// 0.1 second
            {
                return;
            }
            lastResultClick = DateTime.Now;

            // In perspective every ray starts at the eye. In an orthographic view the eye is
            // shifted by the target-to-click offset, so the ray runs along the view direction
            // through the clicked point. Example: eye (0,0,10), target (0,0,0), click (2,3,0)
            // gives start (2,3,10).
            bool perspective = view.Camera.Perspective;
            double xx = view.Camera.Eye.X;
            double yy = view.Camera.Eye.Y;
            double zz =  view.Camera.Eye.Z;
            if (!perspective)
            {
                xx += modelposition.X - view.Camera.Target.X;
                yy += modelposition.Y - view.Camera.Target.Y;
                zz += modelposition.Z - view.Camera.Target.Z;
            }
            // Both the start point and the model point are divided by scalingFactor; with a factor
            // of 10, a model point at (20,0,0) is sent as (2,0,0).
            FendaTix.AddIn.CsCommands.SendMouseLineOfSightClick("", xx / scalingFactor, yy / scalingFactor, zz / scalingFactor,
                modelposition.X / scalingFactor, modelposition.Y / scalingFactor, modelposition.Z / scalingFactor);

            // Reinit again after one second.
            if (CommandsHandler.M_EvaluateButtonToggled)
            {
                // On a System.Threading.Timer, a due time of 1000 ms and a period of -1 fire the
                // callback once with no repeat.
                m_selectionHandler.postDelayedAttachMouseTimer.Change(1000, -1);
            }
        }
        public Inventor.SelectEvents SelectEvents
        {
            get { return m_selectEvents; }
        }

        public Inventor.InteractionEvents InteractionEvents
        {
            get { return m_interactionEvent; }
        }
        /// <summary>
        /// Stops the session and the active command, then drops the reference; it does nothing if
        /// no session exists. m_selectEvents is left as it is.
        /// </summary>
        internal void EndInteractionEvent()
        {
            if (m_interactionEvent != null) 
            {
                m_interactionEvent.Stop();
                m_invApplication.CommandManager.StopActiveCommand();
                m_interactionEvent = null;
            }
        }

        /// <summary>
        /// Views is 1-based, so this refreshes the document's first view.
        /// </summary>
        public void SetRennetorCamera(Inventor.Document document)
        {
		    Inventor.Camera camera = document.Views[1].Camera;
		    document.Views[1].Update();
        }


        /// <summary>
        /// The flag is set before reinitialising so the result-pick handlers are the ones wired. If
        /// reinitialising returns false, the method returns with the flag still set. Any exception
        /// clears the flag and is rethrown.
        /// </summary>
        public void BeginPostProcClicking()
        {
            try
            {
                ResultsPickingEnabled = true;

                if (ReinitInteractionEvent() == false)
                {
                    return;
                }


                SetRennetorCamera(m_interactionEvent.TargetDocument);
                m_interactionEvent.StatusBarText = FendaTix.AddIn.CsResources.Localize("Select_post_processing_point");
                m_interactionEvent.Start();
            }
            catch (Exception ex)
            {
                ResultsPickingEnabled = false;
                throw;
            }
        }
		
        /// <summary>
        /// Once the flag is cleared, later AttachEvents and DetachEvents calls use the selection
        /// handlers.
        /// </summary>
        public void StopPostProcClicking()
        {
            DetachResultsPickEvents();
            ResultsPickingEnabled = false;
        }

        /// <summary>
        /// The list is stored for OnPreSelect and used here for the status text and graphics
        /// activation.
        /// </summary>
        public void SelectEntities(List<SelectionFilterEnum> selectionFilterEnums)
        {
            m_currentSelectionFilterEnums = selectionFilterEnums;
            try
            {
                ResultsPickingEnabled = false;
                if (ReinitInteractionEvent() == false)
                {
                    return;
                }

                // The all-entities filter is added for both click and window selection whatever
                // the list holds.
                m_selectEvents.AddSelectionFilter(SelectionFilterEnum.kAllEntitiesFilter);
                m_selectEvents.AddWindowSelectionFilter(SelectionFilterEnum.kAllEntitiesFilter);

                m_selectEvents.WindowSelectEnabled = true;

                //Change the status bar message
                StringBuilder str = new StringBuilder();
                if (selectionFilterEnums.Contains(Inventor.SelectionFilterEnum.kPartVertexFilter))
                    str.Append(FendaTix.AddIn.CsResources.Localize("Vertices") + ", ");
                if (selectionFilterEnums.Contains(Inventor.SelectionFilterEnum.kPartEdgeFilter))
                    str.Append(FendaTix.AddIn.CsResources.Localize("Edges")+", ");
                if (selectionFilterEnums.Contains(Inventor.SelectionFilterEnum.kPartFaceFilter))
                    str.Append(FendaTix.AddIn.CsResources.Localize("Faces") + ", ");
                if (selectionFilterEnums.Contains(Inventor.SelectionFilterEnum.kPartBodyFilter))
                    str.Append(FendaTix.AddIn.CsResources.Localize("Bodies") + ", ");

                // Example: vertex and face filters build "Vertices, Faces, ", which is trimmed to
                // "Vertices, Faces". An empty list yields empty parentheses.
                String filters = str.ToString().TrimEnd(new char[] { ',', ' ' });
                m_interactionEvent.StatusBarText = FendaTix.AddIn.CsResources.Localize("Select")+" (" + filters + "):";

                // The session must be running before selection graphics are activated. If
                // activation fails, the session and the active command are both stopped.
                m_interactionEvent.Start();

                //Before activating selection graphics need to restart interaction event as was cancelled before.
                if (!m_selectionHandler.ActivateInteractiveSelectionGraphics(m_interactionEvent.InteractionGraphics, selectionFilterEnums))
                {
                    //If graphics activation fails then quit selection event.
                    m_interactionEvent.Stop();
                    m_invApplication.CommandManager.StopActiveCommand();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return;
        }

        /// <summary>
        /// Highlight is first allowed only for graphics nodes. Once a filter list exists, a
        /// non-null entity is re-checked by casting to GraphicsNode; a null entity keeps the first
        /// result.
        /// </summary>
        private void m_selectEvents_OnPreSelect(ref object PreSelectEntity, out bool DoHighlight, ref ObjectCollection MorePreSelectEntities, SelectionDeviceEnum SelectionDevice, Point ModelPosition, Point2d ViewPosition, View View)
        {
            if (Utils.GetInventorObjectTypeEnum(PreSelectEntity) == ObjectTypeEnum.kGraphicsNodeObject)
            {
                DoHighlight = true;
            }
            else
            {
                DoHighlight = false;
            }

            if (m_currentSelectionFilterEnums != null)
            {
                if (PreSelectEntity != null)
                {
                    GraphicsNode node = PreSelectEntity as GraphicsNode;
                    DoHighlight = node != null;
                }
                if (MorePreSelectEntities != null)
                {
                    foreach (object entity in MorePreSelectEntities)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Detaches first, while the flag still matches the attached handlers. It then drops both
        /// references, so a later EndInteractionEvent does nothing.
        /// </summary>
        private void m_interactionEvent_OnTerminate()
        {
            DetachEvents();
            m_selectEvents = null;
            m_interactionEvent = null;
        }

        /// <summary>
        /// Handles only graphics-window unselects, and errors are swallowed. Ids of unselected
        /// GraphicsNodes are passed with the select flag false so the handler deselects them.
        /// </summary>
        private void m_selectEvents_OnUnSelect(ObjectsEnumerator UnSelectedEntities, SelectionDeviceEnum SelectionDevice, Point ModelPosition, Point2d ViewPosition, View View)
        {
            try
            {
                
                if (SelectionDevice != SelectionDeviceEnum.kGraphicsWindowDevice)
                    return;

                List<int> vertices = new List<int>();
                GraphicsNode node;
                foreach (object pSubEntity in UnSelectedEntities)
                {
                    if (Utils.GetInventorObjectTypeEnum(pSubEntity) == ObjectTypeEnum.kGraphicsNodeObject)
                    {
                        node = pSubEntity as GraphicsNode;
                        if (node != null)
                            vertices.Add(node.Id);
                    }
                }
                if (SelectionDevice == SelectionDeviceEnum.kGraphicsWindowDevice)//window selections should not unpick the entities
                    m_selectionHandler.SelectGeomEntities(vertices, false, false);
            }
            catch (System.Exception e)
            {

            }
        }

        /// <summary>
        /// Nodes the handler reports as not pickable are removed from the selection at once. Only
        /// pickable ids are passed on, with the select flag true.
        /// </summary>
        private void m_selectEvents_OnSelect(ObjectsEnumerator JustSelectedEntities, SelectionDeviceEnum SelectionDevice, Point ModelPosition, Point2d ViewPosition, View View)
        {
            try
            {

                if (SelectionDevice != SelectionDeviceEnum.kGraphicsWindowDevice)
                    return;

                List<int> vertices = new List<int>();
                GraphicsNode node;
                foreach (object pSubEntity in JustSelectedEntities)
                {
                    if (Utils.GetInventorObjectTypeEnum(pSubEntity) == ObjectTypeEnum.kGraphicsNodeObject)
                    {
                        node = pSubEntity as GraphicsNode;
                        if (node != null)
                        {
                            if (!m_selectionHandler.IsPickable(node.Id))
                            {
                                m_selectEvents.RemoveFromSelectedEntities(node);
                            }
                            else
                                vertices.Add(node.Id);                            
                        }
                    }
                }
                if (SelectionDevice == SelectionDeviceEnum.kGraphicsWindowDevice)//window selections should not unpick the entities
                    m_selectionHandler.SelectGeomEntities(vertices, true, false);
            }
            catch (System.Exception e)
            {

            }
        }
    }
}
