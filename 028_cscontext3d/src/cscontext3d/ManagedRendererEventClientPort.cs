using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace cscontext3d
{
    public partial class ManagedRendererEventClientPort : IDisposable
    {
#if NATIVE_RENDERER
        private readonly EventPortHandle m_eventPort;
#endif
        private RendererMessageHandler m_handler;

        /// <summary>
        /// The native receiving listener class.
        /// </summary>
#if NATIVE_RENDERER
        private readonly MessageListenerHandle m_messageListener;
#endif

        public event RendererMessageHandler RendererMessageListeners
        {
            add
            {
                m_handler = Delegate.Combine(m_handler, value) as RendererMessageHandler;
            }
            remove
            {
                m_handler = Delegate.Remove(m_handler, value) as RendererMessageHandler;
            }
        }

        [SpecialName]
        public void raise_RendererMessageListeners(ManagedRendererMessage rendererMessage_)
        {
            if (m_handler != null)
            {
                m_handler(rendererMessage_);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean p_)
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
                        m_messageListener.Dispose();
                    }
                    finally
                    {
                        m_eventPort.Dispose();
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
