/*
 * Holds a native event pointer, exposes it through GetNativePointer, and follows the standard
 * dispose pattern.
 */
using Microsoft.VisualC;
using flboost;
using System;
using System.Runtime.CompilerServices;

public partial class EventHandle : IDisposable
{
    unsafe private flboost.w* m_ptr;
    unsafe public flboost.w* GetNativePointer()
    {
        return m_ptr;
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
