/*
 * Container for data shared between the drawing side and the bridge: unit names, geometry strings,
 * two parameter lists and the latest operation result.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IDataBag
    {
        event EventHandler LastOperationUpdate;

        string AngularUnit { get; set; }
        List<string> Geometry { get; set; }
        IOperationReturn LastOperation { get; set; }
        string LengthUnit { get; set; }
        List<IParameterEntity> Parameters { get; set; }
        List<IParameterEntity> UpdateParameters { get; set; }
    }
}
