/*
 * A ribbon command that only requests One Window startup by setting RibbonHandler.StartOneWindow
 * while One Window is not yet started. It reports success either way.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace RENNETOR.LiveLink.Revit.UI
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	class StartOneWindowCommand : IExternalCommand
	{
		public Result Execute( ExternalCommandData commandData, ref string message,
		                       ElementSet elements )
		{
			if ( RibbonHandler.OneWindowIsStarted == false )
			{
				RibbonHandler.StartOneWindow = true;
			}
			return Result.Succeeded;
		}
	}
}
