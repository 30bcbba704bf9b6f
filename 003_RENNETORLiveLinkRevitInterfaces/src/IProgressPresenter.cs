/*
 * Progress state for a WPF view: a numeric value, a message, a Visibility, and a settable change
 * callback.
 */
using System;
using System.Windows;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IProgressPresenter
    {
        double ProgressValue { get; set; }

        string ProgressMessage { get; set; }

        Visibility ProgressVisibility { get; set; }

        Action OnProgressChange { get; set; }
    }
}
