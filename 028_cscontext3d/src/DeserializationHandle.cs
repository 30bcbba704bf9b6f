/*
 * Wraps a native deserialization object pointer; reset passes that pointer and a source block to
 * Module1.hi.
 */
using Microsoft.VisualC;
using flboost;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class DeserializationHandle : IDisposable
{
    unsafe private flboost.y* m_ptr;
    unsafe public void reset(BlockDeserialization* src_)
    {
        Module1.hi(m_ptr, src_);
    }
    /// <summary>
    /// !handle is true when the first 64-bit word at m_ptr is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [SpecialName]
    unsafe public Boolean op_LogicalNot()
    {
        return (*((long*)m_ptr) == 0L);
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
