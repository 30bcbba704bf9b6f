/*
 * Looks up localized error texts by id from the compiled ErrorMessageResources table, offered to
 * the composition container as an IResource part.
 */
using Rennetor.LiveLink.AutoCAD.Common.Properties;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.ComponentModel.Composition;
using System.Resources;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    [PartMetadata("RennetorVersion", "5.0")]
    public class ErrorMessage : IResource
    {
        private ResourceManager _Mgr;

        private IOperationsLog _OperationsLog = OperationsLog.Instance;

        public ErrorMessage()
        {
            this._OperationsLog.AddToLog("ErrorMessage initializing");
            this._Mgr = new ResourceManager(typeof (ErrorMessageResources));
        }

        /// <summary>
        /// Uses the current UI culture; an unknown id returns null instead of throwing.
        /// </summary>
        public string GetResourceString(string id)
        {
            return this._Mgr.GetString(id);
        }
    }
}
