/*
 * Treats two constraint parameters as equal when their names match, and logs each comparison to
 * the shared operations log.
 */
using System.Collections.Generic;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class ConstraintParameterComparer : IEqualityComparer<ConstraintParameter>
    {
        private readonly IOperationsLog _OperationsLog = OperationsLog.Instance;
        public bool Equals(ConstraintParameter x, ConstraintParameter y)
        {
            this._OperationsLog.AddToLog(string.Format("xName: {0} yName: {1}", x == null ? null : x.Name, y == null ? null : y.Name));
            // A null on either side is never equal, not even two nulls.
            if (x == null || y == null)
            {
                return false;
            }
            return x.Name == y.Name;
        }

        /// <summary>
        /// Hashes the name only, counting a null as 0, to stay consistent with Equals.
        /// </summary>
        public int GetHashCode(ConstraintParameter obj)
        {
            int hashObjName = obj.Name == null ? 0 : obj.Name.GetHashCode();
            int hashObjAd = obj.AutocadExpression == null ? 0 : obj.AutocadExpression.GetHashCode();
            return hashObjName;
        }
    }
}
