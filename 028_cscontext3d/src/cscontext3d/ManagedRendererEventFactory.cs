/*
 * A factory with no state: its constructor and both dispose paths do nothing, so Dispose only
 * suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace cscontext3d
{
	public class ManagedRendererEventFactory : IDisposable
	{
		public ManagedRendererEventFactory()
		{
		}

		private void Dispose_Internal()
		{
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean p_)
		{
		}
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
