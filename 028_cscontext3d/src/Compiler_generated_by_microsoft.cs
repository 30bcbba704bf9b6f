/*
 * Wraps native objects in managed handle classes. Each class holds one raw pointer, exposes it or
 * passes it to Module1 functions, and disposes through Dispose(true) followed by suppressing
 * finalization.
 */
using Microsoft.VisualC;
using flboost;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class MessageHandle : IDisposable
{
    unsafe private flboost.al* m_ptr;
    public void Dispose()
    {
        Dispose(true);
        // Once Dispose(true) has run, SuppressFinalize stops the runtime from queuing a finalizer
        // for this object.
        GC.SuppressFinalize(this);
    }
    unsafe public flboost.al* GetNativePointer() {
	return m_ptr;
	}
}

public partial class SerializationHandle : IDisposable
{
    unsafe private flboost.am* m_ptr;
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    unsafe public void reset(BlockSerialization* src_)
    {
        Module1.iw(m_ptr, src_);
    }
    /// <summary>
    /// The SpecialName mark makes this the ! operator, so !handle reads the first 64-bit word of
    /// the native object at m_ptr and is true only when that word is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [SpecialName]
    unsafe public Boolean op_LogicalNot()
    {
        return (*((long*)m_ptr) == 0L);
    }
}

public partial class EventPortHandle : IDisposable
{
    unsafe private flboost.an* m_ptr;
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

public partial class MessageListenerHandle : IDisposable
{
    unsafe private flboost.ao* m_ptr;
    unsafe public void reset(cscontext3d.ManagedRendererMessageListener* src_)
    {
        Module1.ig(m_ptr, src_);
    }

    unsafe public flboost.ao* GetNativePointer() {
	return m_ptr;
	}
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
