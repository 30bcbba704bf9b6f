/*
 * MEF contract for a listener that holds a test automation object and raises NewCommandInstance.
 */
using System;
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(ITestCommandListener))]
    public interface ITestCommandListener
    {
        ITestAutomation Commands { get; set; }
        event EventHandler NewCommandInstance;
    }
}
