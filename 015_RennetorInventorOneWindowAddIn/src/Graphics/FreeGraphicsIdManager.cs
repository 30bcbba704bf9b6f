/*
 * Hands out increasing ids for graphics nodes and graphics data sets, with one counter each;
 * ResetIds restarts both at 1.
 */
using System.Collections.Generic;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    public class FreeGraphicsIdManager
    {
        private readonly Stack<int> m_graphicsNodeIdStack = new Stack<int>();
        private readonly Stack<int> m_graphicsDataSetIdStack = new Stack<int>();

        public FreeGraphicsIdManager()
        {
            ResetIds();
        }

        public void ResetIds()
        {
            m_graphicsNodeIdStack.Clear();
            m_graphicsNodeIdStack.Push(1);
            m_graphicsDataSetIdStack.Clear();
            m_graphicsDataSetIdStack.Push(1);
        }

        /// <summary>
        /// Each read peeks at the top and pushes top plus one, so reads return 1, 2, 3 and so on;
        /// every read, even a debugger watch, uses up an id.
        /// </summary>
        public int GetFreeGraphicsNodeId
        {
            get
            {
                var res = m_graphicsNodeIdStack.Peek();
                m_graphicsNodeIdStack.Push(res + 1);
                return res;
            }
        }

        public int GetFreeGraphicsDataSetId
        {
            get
            {
                var res = m_graphicsDataSetIdStack.Peek();
                m_graphicsDataSetIdStack.Push(res + 1);
                return res;
            }
        }
    }
}
