/*
 * Revit command that opens the help desk through HelpContents and reports Succeeded. Any exception
 * is logged through the static Logger when one has been assigned, and the command then returns
 * Cancelled instead of failing.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary>
    /// A Revit command to show the Rennetor Help View.
    /// </summary>
    [Transaction(TransactionMode.Automatic), Regeneration(RegenerationOption.Manual)]
    public class ShowHelpViewCommand : IExternalCommand
    {
        /// <summary>
        /// An <see cref="ILogger"/> to log information.
        /// </summary>
        public static ILogger Logger
        {
            get; set;
        }

        /// <summary>
        ///  Executes the command. 
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                HelpContents.OpenHelpDesk();
                return Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                // Logger is a static property that may never be set, in which case the exception
                // is dropped without a trace.
                if (Logger != null)
                {
                    Logger.LogException(ex);
                }
            }
            return Result.Cancelled;
        }
    }
}
