/*
 * Carries one exchange's data between parts: drawing units, geometry, parameters and the result of
 * the last operation. Assigning LastOperation raises LastOperationUpdate so listeners hear of each
 * new result.
 */
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.Collections.Generic;
using System;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class DataBag : IDataBag
    {
        private EventHandler fLastOperationUpdate;
        private IOperationReturn _LastOperation;

        public event EventHandler LastOperationUpdate
        {
            add
            {
                fLastOperationUpdate += value;
            }
            remove
            {
                fLastOperationUpdate -= value;
            }
        }

        public IOperationReturn LastOperation
        {
            get
            {
                return _LastOperation;
            }
            // Fires on every assignment, including null or the same result again; handlers run
            // before the setter returns.
            set
            {
                _LastOperation = value;
                if (fLastOperationUpdate != null)
                {
                    fLastOperationUpdate(this, EventArgs.Empty);
                }
            }
        }
        
        public string LengthUnit { get; set; }

        public string AngularUnit { get; set; }
        
        /// <summary>
        /// The lists start null and the bag never creates them, so readers must handle null.
        /// </summary>
        public List<string> Geometry { get; set; }
        
        public List<IParameterEntity> Parameters { get; set; }
        
        public List<IParameterEntity> UpdateParameters { get; set; }
    }
}
