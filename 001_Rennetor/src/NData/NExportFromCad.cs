/*
 * CAD export request: link name, IDs file path, body and object type filters, flags, and parameter
 * names and values.
 */
namespace Rennetor.NData {
    public class NExportFromCad : NCadOperation {
        public string LinkName { get; set; }
        public string CadIdsFilePath { get; set; }
        public bool NeedAllBodies { get; set; }
        public int ObjectTypeFilter { get; set; }
        public int AssocFlags { get; set; }
        public string[] ParamNames { get; set; }
        public string[] ParamValues { get; set; }

        /// <summary>
        /// Both parameter arrays start empty rather than null.
        /// </summary>
        public NExportFromCad() {
            ParamNames = new string[0];
            ParamValues = new string[0];
        }
    }
}
