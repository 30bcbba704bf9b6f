/*
 * Constants holding the string ids of the default views; every value is lowercase.
 */
using System;

namespace MineLia {
    /**
     * Class holds view id's for default views.
     */
    public class Views {

  public const string MainCoreToolbar = "maincoretoolbar";
  /// <summary>
  /// The model builder's id is "modeltree", not "modelbuilder".
  /// </summary>
  public const string ModelBuilder = "modeltree";
  public const string Settings = "settings";
  public const string Properties = "properties";
  public const string FullWindow = "fullwindow";
  public const string ReportPreview = "reportpreview";
  public const string MaterialPicker = "material_picker";
  public const string Add_Physics = "add_physics";
  public const string Add_Study = "add_study";
  public const string Message = "message";
  public const string ResultsTable = "results_table";
  public const string Log = "log";
  public const string ExternalProcess = "external_process";
  /// <summary>
  /// The graphics view's id is "canvasview".
  /// </summary>
  public const string Graphics = "canvasview";
  public const string Progress = "progress";
  public const string HelpView = "helpview";
  public const string BuilderArea = "builder_area";
  /// <summary>
  /// A prefix rather than a full id, matching the prefix lookup that GetViewsStartingWith offers on
  /// the main window view.
  /// </summary>
  public const string PlotWindowPrefix = "window";
  public const string FormEditor = "application_editor_view_form";
  public const string MethodEditor = "application_editor_view_method";
    }
}
