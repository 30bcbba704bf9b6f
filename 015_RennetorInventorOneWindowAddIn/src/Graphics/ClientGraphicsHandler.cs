/*
 * Manages one document's overlay graphics. For each render mode it keeps a ClientGraphics entry
 * and a GraphicsDataSets entry, both named by the client id followed by the render mode's enum
 * name. The getters look an entry up by that name and create it when the lookup throws. Clear and
 * ClearAll delete entries and empty the per-mode node id lists. The visibility methods show one
 * mode's entry and hide the others, and ids come from a FreeGraphicsIdManager that only ClearAll
 * resets.
 */
using System;
using System.Collections.Generic;
using Inventor;
using Rennetor.InventorOneWindowAddIn.Common;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
	class ClientGraphicsHandler
	{
        /// <summary>
        /// Reset only by ClearAll, so ids keep growing across per-mode Clear calls.
        /// </summary>
        readonly FreeGraphicsIdManager m_freeGraphicsIdManager = new FreeGraphicsIdManager();
	    private readonly String m_clientId;

        public delegate void RedrawnInteractionGraphicsHandler();
        public event RedrawnInteractionGraphicsHandler RedrawnInteractionGraphics;

		public ClientGraphicsHandler(TargetModellingDocument document, String clientId) {
			RennetorModelDocument = document;
		    m_clientId = clientId;

            // The dictionaries are static, so each construction empties and refills them for every
            // handler; clearing first keeps Add from throwing on an existing key.
            GraphicsNodesNoScale.Clear();
            ScaledGraphicsNodes.Clear();

            foreach (GraphicsHandler.RenderMode renderMode in Enum.GetValues(typeof(GraphicsHandler.RenderMode)))
            {
                GraphicsNodesNoScale.Add(renderMode, new List<int>());
                ScaledGraphicsNodes.Add(renderMode, new List<int>());
            }
		}
    
        public TargetModellingDocument RennetorModelDocument { get; private set; }
        /// <summary>
        /// Each read uses up an id, so read once and keep the value.
        /// </summary>
        internal int GetFreeGraphicsDataSetId { get { return m_freeGraphicsIdManager.GetFreeGraphicsDataSetId; } }
        internal int GetFreeGraphicsNodeId { get { return m_freeGraphicsIdManager.GetFreeGraphicsNodeId; } }
        public static readonly Dictionary<GraphicsHandler.RenderMode, List<Int32>> GraphicsNodesNoScale = new Dictionary<GraphicsHandler.RenderMode, List<Int32>>();
        public static readonly Dictionary<GraphicsHandler.RenderMode, List<Int32>> ScaledGraphicsNodes = new Dictionary<GraphicsHandler.RenderMode, List<Int32>>();
        public static List<Int32> ResultInteractionIDs = new List<Int32>();
        // This function clears all graphics for all render modes
        internal void ClearAll() {
			// Without a document nothing is deleted and the ids are not reset.
			if(RennetorModelDocument == null) return;
			foreach (GraphicsHandler.RenderMode renderMode in Enum.GetValues(typeof(GraphicsHandler.RenderMode)))
			{
				Clear(renderMode);
			}
		    m_freeGraphicsIdManager.ResetIds();
			// Inventor collections are 1-based, so this refreshes the document's first view after
			// the deletions.
			RennetorModelDocument.Views[1].Update();
		}

		// Clear all graphics for the given rendermode
		internal void Clear(GraphicsHandler.RenderMode renderMode) {
            // The name joins the client id and the enum member's name, so client id "A" and member
            // M give "AM"; a missing name makes the indexer throw, and the catch turns the delete
            // into a no-op.
            try// clear the graphics
			{
                // note give name since gets wrong rendermode otherwise
				RennetorModelDocument.GraphicsDataSetsCollection[m_clientId+renderMode].Delete();
			}
			catch (Exception)
			{
				// was not yet defined..
			}
			try
			{
                // note give name since gets wrong rendermode otherwise
				RennetorModelDocument.ClientGraphicsCollection[m_clientId+renderMode].Delete();
			}
			catch (Exception)
			{
				// was not yet defined..
			}
            // Runs even when both deletions failed, and empties the static lists that all handlers
            // share.
            GraphicsNodesNoScale[renderMode].Clear();
            ScaledGraphicsNodes[renderMode].Clear();
		}

        public ClientGraphics GetClientGraphics(GraphicsHandler.RenderMode renderMode)
        {
            try
            {
                // A missing name throws, so the first call for a mode creates the entry and later
                // calls return that same entry.
                return RennetorModelDocument.ClientGraphicsCollection[m_clientId + renderMode];
            }
            catch (Exception)
            {
                return RennetorModelDocument.ClientGraphicsCollection.Add(m_clientId + renderMode);
            }
        }

        public GraphicsDataSets GetGraphicsDataSets(GraphicsHandler.RenderMode renderMode)
        {
            try
            {
                // Goes through Document rather than the wrapper's own GraphicsDataSetsCollection
                // property; both read the same document's collection.
                return RennetorModelDocument.Document.GraphicsDataSetsCollection[m_clientId + renderMode];
            }
            catch (Exception)
            {
                return (RennetorModelDocument.Document.GraphicsDataSetsCollection.Add(m_clientId + renderMode));
            }            
        }


        /// <summary>
        /// True only when both named entries exist; a throwing lookup counts as missing, and
        /// nothing is created.
        /// </summary>
        public bool IsClientGraphicsReady(GraphicsHandler.RenderMode renderMode) {
            bool graphicsDataSetsExist = false;
			try
			{
                if (RennetorModelDocument.Document.GraphicsDataSetsCollection[m_clientId+renderMode] != null)
                    graphicsDataSetsExist = true;
			}
			catch (Exception)
			{
				// handled in next row
			}

			bool clientGraphicsExist = false;
			try
			{
				if (RennetorModelDocument.ClientGraphicsCollection[m_clientId+renderMode] != null)
                    clientGraphicsExist = true;
			}
			catch (Exception)
			{
				// handled in next row
			}
			if (graphicsDataSetsExist && clientGraphicsExist)
			{
				return true;
			}
            return false;   
        }

        internal void SetVisibility(GraphicsHandler.RenderMode renderMode, Boolean visible)
        {
            try
            {
                foreach (GraphicsHandler.RenderMode renderModeItem in Enum.GetValues(typeof(GraphicsHandler.RenderMode)))
                {
                    // Only the matching mode is touched, so this is one GetClientGraphics call
                    // that may create the entry, with any failure logged; other modes keep their
                    // visibility.
                    if (renderModeItem == renderMode)
                    {
                        GetClientGraphics(renderMode).Visible = visible ? GraphicsVisibilityEnum.kGraphicsShown : GraphicsVisibilityEnum.kGraphicsHidden;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }

	    internal void SetRenderModeVisibility(GraphicsHandler.RenderMode currentRenderMode)
	    {
	         foreach (GraphicsHandler.RenderMode renderMode in Enum.GetValues(typeof(GraphicsHandler.RenderMode)))
            {
                if(renderMode==currentRenderMode)
                {
                    // Not inside a try, so the current mode's entry is created if missing, and a
                    // failure here reaches the caller.
                    GetClientGraphics(renderMode).Visible = GraphicsVisibilityEnum.kGraphicsShown;
                }
                else
                {
                    // Other modes are hidden only if their entry already exists; a missing one
                    // throws, the catch skips it, and nothing is created.
                    try
                    {
                        // make sure graphics are available before toggling them
                        if (RennetorModelDocument.ClientGraphicsCollection[m_clientId+renderMode] != null)
                        {
                            // if not current set to visibility hidden
                            RennetorModelDocument.ClientGraphicsCollection[m_clientId + renderMode].Visible = GraphicsVisibilityEnum.kGraphicsHidden;
                        }
                    }
                    catch(Exception)
                    {
                        // failed to get graphics, failed to change visibility
                    }
                }
            }
	    }


        /// <summary>
        /// Hides every mode's existing entry without creating any, skipping missing ones the same
        /// way as SetRenderModeVisibility.
        /// </summary>
        internal void HideAllGraphics()
        {
            foreach (GraphicsHandler.RenderMode renderMode in Enum.GetValues(typeof(GraphicsHandler.RenderMode)))
            {
                try
                {
                    // make sure graphics are available before toggling them
                    if (RennetorModelDocument.ClientGraphicsCollection[m_clientId + renderMode] != null)
                    {
                        RennetorModelDocument.ClientGraphicsCollection[m_clientId + renderMode].Visible = GraphicsVisibilityEnum.kGraphicsHidden;
                    }
                }
                catch (Exception)
                {
                    // failed to get graphics, failed to change visibility
                }
            }
        }
	}
}
