using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace cscontext3d
{
    public class ManagedRendererMessage : IDisposable
    {
#if NATIVE_RENDERER
        private readonly MessageHandle m_message;
        private readonly SerializationHandle m_serialization;
#endif
	private void Dispose_Internal()
	{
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
					m_serialization.Dispose();
				}
				finally
				{
					m_message.Dispose();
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
