/*
 * Declares two EventHandler-shaped callbacks: one for a raised command event and one for a new
 * command instance.
 */
using System;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface ICommandEventManager
    {
        void OnCommandEventRaised(Object sender, System.EventArgs e);
        void OnNewCommandInstance(Object sender, System.EventArgs e);
    }
}
