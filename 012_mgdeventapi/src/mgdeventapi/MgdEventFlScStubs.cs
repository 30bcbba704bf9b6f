/*
 * Renderer event types whose data sits in internal fields set from inside this assembly and is
 * exposed read-only: an object id array for a removal event, and an overlay flag with its kind.
 */
using System;
using System.Runtime.InteropServices;

namespace mgdeventapi
{
    public class MgdEventRenderDataDrawGeomRemove : MgdRendererEvent
    {
        internal int[] _propObjectIds;
        public int[] ObjectIds
        {
            get { return _propObjectIds; }
        }
    }


    public class MgdEventGeomOverlayBool : MgdRendererEvent
    {
        internal MgdEventOverlayBoolType _type;
        internal bool _flag;
        public bool Flag
        {
            [return: MarshalAs(UnmanagedType.U1)] get { return _flag; }
        }
        public MgdEventOverlayBoolType Type
        {
            get { return _type; }
        }
    }
}
