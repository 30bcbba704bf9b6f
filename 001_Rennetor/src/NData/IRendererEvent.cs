/*
 * Disposable renderer event that populates itself from a raw byte array.
 */
namespace Rennetor.NData
{
	using System;

	public interface IRendererEvent : IDisposable
	{
		void Deserialize(byte[] data);
	}
}
