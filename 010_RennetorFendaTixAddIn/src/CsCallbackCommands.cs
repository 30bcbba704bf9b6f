/*
 * Holds process-wide static delegate slots that outside code assigns so this add-in can call back
 * into it. Each wrapper method checks its slot and forwards its arguments unchanged, doing nothing
 * when the slot is null. Assigning a slot again replaces the earlier handler. Two wrappers turn
 * long geometry ids into strings before forwarding. ShowGeometryInCadHandling falls back to false
 * when no handler is set. The slots without a wrapper are invoked directly by callers, who must
 * check for null themselves.
 */
using System;

namespace Rennetor.FendaTix.AddIn
{
    public class CsCallbackCommands
    {
        public static System.Action<string> ChangeMouseListenerAction { get; set; }
        /// <summary>
        /// The five type arguments match HighlightSelected's parameters in order: type, part ids,
        /// flag, changed domain, clear-all.
        /// </summary>
        public static System.Action<int, int[], bool, int ,bool>  HighlightSelectedAction {get; set; }
        public static System.Action RepaintAction { get; set; }
        public static System.Action<int> ChangeSelectionFilterAction { get; set; }

        public static System.Action<int> SetRenderModeAction { get; set; }
        
        public static System.Action<bool> SetSymbolsRenderModeAction { get; set; }

        public static void ChangeMouseListener(string mouseListenerType)
        {
            if (null != ChangeMouseListenerAction)
            {
                ChangeMouseListenerAction(mouseListenerType);
            }
        }

        /// <summary>
        /// Forwards all five values in the same order; an unset slot makes the call a silent no-op.
        /// </summary>
        public static void HighlightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll)
        {
            if (null != HighlightSelectedAction)
            {
                HighlightSelectedAction(type, partIds, flag, changedDomain, clearAll);
            }
        }

        public static void Repaint()
        {
            if (null != RepaintAction)
            {
                RepaintAction();
            }
        }

        public static void ChangeSelectionFilter(int selectionDimension)
        {
            if (null != ChangeSelectionFilterAction)
            {
                ChangeSelectionFilterAction(selectionDimension);
            }
        }

        public static void SetRenderMode(int renderMode)
        {
            if (null != SetRenderModeAction)
            {
                SetRenderModeAction(renderMode);
            }
        }

        public static void SetSymbolsRenderMode(bool renderSymbols)
        {
            if (null != SetSymbolsRenderModeAction)
            {
                SetSymbolsRenderModeAction(renderSymbols);
            }
        }

        /// <summary>
        /// The delegates from here to SaveChanges/SetBlocked have no wrapper in this class, so
        /// every caller must test them for null first.
        /// </summary>
        public static System.Action<string> UpdateToolGroup { get; set; }
        public static System.Action<string, bool> SetToggleState { get; set; }

        public static System.Func<string, string> PromptForStorage { get; set; }

        public static System.Action<string, string> PreferenceChanged { get; set; }

        public static System.Action<string> OpenModelLibrary { get; set; }

        public static System.Func<bool> SaveChanges { get; set; }
        public static System.Action<bool> SetBlocked { get; set; }

        public static System.Func<string, bool> ShowGeometryInCad { get; set; }

        public static System.Action<string, string> TransferGeometryToCad { get; set; }

        /// <summary>
        /// The numeric id is converted with ToString, so geomId 1234 reaches the handler as "1234".
        /// </summary>
        public static void TransferGeometryToCadHandling(string cadFile, long geomId)
        {
            if (null != TransferGeometryToCad)
            {
                TransferGeometryToCad(cadFile, geomId.ToString());
            }
        }

        public static System.Action<int[][]> StoreRealToVirtualMap { get; set; }

        public static void StoreRealToVirtualMapHandling(int[][] realToVirtualMap)
        {
            if (null != StoreRealToVirtualMap)
            {
                StoreRealToVirtualMap(realToVirtualMap);
            }
        }

        /// <summary>
        /// Returns the handler's answer, or false when no handler is set, so an unset slot looks
        /// the same as a handler that answered false.
        /// </summary>
        public static bool ShowGeometryInCadHandling( long geomId)
        {
            if (null != ShowGeometryInCad)
                return ShowGeometryInCad(geomId.ToString());
            return false;
        }

        /// <summary>
        /// HandleRenderEvent has no wrapper here; callers invoke it directly with an untyped event
        /// object.
        /// </summary>
        public static System.Action<object> HandleRenderEvent { get; set; } 
    }
}
