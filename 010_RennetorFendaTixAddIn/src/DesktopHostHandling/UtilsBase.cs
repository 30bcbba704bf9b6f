/*
 * Abstract base that maps host view id strings to the RennetorView enumeration and lists the known
 * ids; subclasses supply both.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    using System.Collections.Generic;

    public abstract class UtilsBase
    {
        public abstract RennetorView GetRennetorView(string viewID);
        public abstract IEnumerable<string> GetViewIds();

        /// <summary>
        /// Members take values in declaration order starting at 0, so inserting one shifts the
        /// numbers of all later members.
        /// </summary>
        public enum RennetorView
        {
            ModelBuilder,
            Settings,
            FullWindow,
            ReportPreview,
            MaterialPicker,
            Add_Physics,
            Add_Study,
            Message,
            ResultsTable,
            Log,
            ExternalProcess,
            Graphics,
            Progress,
            HelpView,
            BuilderArea,
            PlotWindowPrefix,
            Undefined,
            NewModelWizard,
            OpenMphFile,
            TestRunner,
            PropertiesNode,
            ConvergencePlot,
            ExternalProcessGraphics,
            ExternalProcessTable,
            HighPerformanceComputing
        }
    }
}
