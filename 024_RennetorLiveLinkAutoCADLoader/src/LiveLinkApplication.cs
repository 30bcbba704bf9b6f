namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using Autodesk.AutoCAD.Runtime;

	/// <summary>
	/// The entry AutoCAD calls when it loads the add-in: creates the Bootstrapper, which composes the LiveLink.
	/// </summary>
	public class LiveLinkApplication : IExtensionApplication
	{
		private Bootstrapper _Bootstrapper;

		public void Initialize()
		{
			_Bootstrapper = new Bootstrapper();
		}

		public void Terminate()
		{
		}
	}
}
