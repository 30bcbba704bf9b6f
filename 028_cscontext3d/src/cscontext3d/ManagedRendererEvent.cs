using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace cscontext3d
{
    public class ManagedRendererEvent : IDisposable
    {
#if NATIVE_RENDERER
        private readonly EventHandle m_event;
        private readonly DeserializationHandle m_deserialization;
        private void Dispose_Internal()
        {
            m_event.reset();
            m_deserialization.reset();
        }
#endif
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p_)
        {
#if NATIVE_RENDERER
            if (p_)
            {
                try
                {
                    Dispose_Internal();
                }
                finally
                {
                    try
                    {
                        m_deserialization.Dispose();
                    }
                    finally
                    {
                        m_event.Dispose();
                    }
                }
            }
#endif
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
