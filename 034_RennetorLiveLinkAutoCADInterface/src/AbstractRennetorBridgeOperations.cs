/*
 * Abstract contract for the bridge operations object. It adds to BidirectionalBase a handler for
 * the external CAD program closing, plus length and angular unit strings.
 */
using System;
using System.ComponentModel.Composition;
using Rennetor.Bidirectional.Base;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(AbstractRennetorBridgeOperations))]
    public abstract class AbstractRennetorBridgeOperations : BidirectionalBase
    {
        public abstract void OnExternalCadProgramClose(object sender, EventArgs e);
        public string LengthUnit { get; set; }
        public string AngularUnit { get; set; }
    }
}
