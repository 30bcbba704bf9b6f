/*
 * Works out which help topic fits the current state of the main window and sends it as a
 * GetContextHelpCommand through the window's command manager. GetContextHelp checks, in this
 * order, the full-window perspective, a ribbon button under the mouse whose tooltip footer
 * mentions F1, a set of known view tags, and finally a topic built from the active view tag or
 * from the HelpKey attached property. UpdateHelpViewState opens or closes the "helpview" pane and
 * then asks for help again. A map of help views per perspective type is also kept here.
 */
using System.Collections.Generic;
using Rennetor.Util;
using Rennetor.Command;
using IxteTia;
using MineLia;
using IxteTia.Bridge;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using static MineLia.Controls.PerspectiveUtil;
using IxteTia.Controls;

namespace IxteTia.Help
{
  public class HelpManager
  {
    private MainWindow mainWindow;

    public HelpManager(MainWindow mainWindow)
    {
      this.mainWindow = mainWindow;
    }

    /// <summary>
    /// Attached string property holding a help topic; it is read from ribbon buttons directly and
    /// looked up through visual-tree ancestors by GetHelpKey.
    /// </summary>
    public static readonly DependencyProperty HelpKeyProperty =
        DependencyProperty.RegisterAttached("HelpKey", typeof(string),
            typeof(HelpManager));

    /// <summary>
    /// Volatile, so reads and writes of the flag are not cached per thread.
    /// </summary>
    private volatile bool showingHelpView = false;

    public bool IsShowingHelpView
    {
      get
      {
        return showingHelpView;
      }

      set 
      {
        showingHelpView = value;
      }
    }

    /// <summary>
    /// Holds one help view per perspective; AddHelpView overwrites an existing entry, and
    /// GetHelpViewMap hands out copies.
    /// </summary>
    private Dictionary<PerspectiveType, IDesktopView> helpViewMap = new Dictionary<PerspectiveType, IDesktopView>();

    public void GetCompletionHelp(string topic)
    {
      // Completion help passes the topic as given and never uses refresh-only or focus-change
      // mode.
      mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.COMPLETION, topic, false, false, null));
    }

    public void UpdateContextHelpOnFocusChange()
    {
      // An empty override tag makes GetContextHelp fall back to the active view reported by the
      // main view.
      GetContextHelp(true, true, "", null);
    }

    public void GetContextHelp(bool refreshOnly)
    {
      GetContextHelp(refreshOnly, "");
    }

    public void GetContextHelp(bool refreshOnly, string overrideActiveViewTag)
    {
      GetContextHelp(refreshOnly, false, overrideActiveViewTag , null);
    }

    /// <summary>
    /// Each branch runs one command and returns, so the first matching check decides the context;
    /// reordering the checks changes which help appears.
    /// </summary>
    public void GetContextHelp(bool refreshOnly, bool focusChanged, string overrideActiveViewTag, string synchWithHelpInThisWindow)
    {
      IMainWindowView mainWindowView = mainWindow.MainView;

      if (mainWindowView.IsFullWindowPerspective())
      {
        mainWindow.CommandManager.Run(
          new GetContextHelpCommand(mainWindow, mainWindow.ViewManager.GUIContext, null,
                    refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }

      // If the element under the mouse is not a FrameworkElement, the cast yields null and the
      // ribbon check is skipped.
      DependencyObject ribbonObject = GetTooltipObject(Mouse.DirectlyOver as FrameworkElement);
      string helpKeyTopic;
      if (ribbonObject != null) // show help for the ribbon button
      {
        // The topic is null when the button has no HelpKey set; the command still runs with the
        // RIBBON context.
        helpKeyTopic = (string)ribbonObject.GetValue(HelpKeyProperty);
        mainWindow.CommandManager.Run(
          new GetContextHelpCommand(mainWindow, GUIContext.RIBBON, helpKeyTopic, refreshOnly, focusChanged, synchWithHelpInThisWindow));

        return;
      }

      // Both a null and an empty override count as "not given".
      string activeViewTag = (overrideActiveViewTag != null && overrideActiveViewTag.Length > 0) ? overrideActiveViewTag : mainWindowView.GetActiveView();

      if (activeViewTag.Equals("settings"))
      {
        mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.SETTINGS, null,
                    refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }

      if (activeViewTag.Equals("properties"))
      {
        mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.PROPERTIES, null,
                    refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }

      if (activeViewTag.Equals("add_physics"))
      {
        mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.ADDPHYSICSVIEW, null,
                    refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }
      if (activeViewTag.Equals("add_study"))
      {
        mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.ADDSTUDYVIEW, null,
                    refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }

      if (activeViewTag.StartsWith("methodeditorcodeview"))
      {
        mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.DESKTOPVIEW, "view_methodeditorcodeview",
                    refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }

      // When SystemUtil.IsCadDesktop is true, every tag not matched above ends up in the model
      // tree context.
      if (activeViewTag.Equals("modeltree") ||
          activeViewTag.Equals("application_builder_model_tree") ||
          activeViewTag.Equals("form_editor_modeltree") ||
          activeViewTag.Equals("method_editor_left_view") ||
          activeViewTag.StartsWith("form_editor_editor") ||
          activeViewTag.StartsWith("application_editor_view") ||
          SystemUtil.IsCadDesktop)
      {
        mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.MODELTREE, null, refreshOnly, focusChanged, synchWithHelpInThisWindow));
        return;
      }
      
      string activeTag = activeViewTag;
      DependencyObject active = mainWindowView.GetActiveDependencyObject();

      string metaTag = activeTag;

      // A non-empty tag such as "graphics" yields "view_graphics"; only an empty tag falls back to
      // the HelpKey found on the active object or its ancestors, which may be null.
      if (!"".Equals(activeTag))
      {
        helpKeyTopic = "view_" + metaTag;
      }
      else
      {
        helpKeyTopic = GetHelpKey(active);
      }

      mainWindow.CommandManager.Run(new GetContextHelpCommand(mainWindow, GUIContext.DESKTOPVIEW, helpKeyTopic, refreshOnly, focusChanged, synchWithHelpInThisWindow));
    }

    /// <summary>
    /// Climbs parents until a ribbon button with an F1 footer is found; it stops with null at the
    /// main window view or at the top of the tree.
    /// </summary>
    DependencyObject GetTooltipObject(DependencyObject obj)
    {
      if (obj == null || obj is IMainWindowView)
      {
        return null;
      }

      if (HasF1Tooltip(obj))
      {
        return obj;
      }

      return GetTooltipObject(VisualTreeHelper.GetParent(obj));
    }

    bool HasF1Tooltip(DependencyObject obj)
    {
      if ((!(obj is RibbonButton)) && (!(obj is RibbonToggleButton)) && (!(obj is RibbonMenuButton)))
      {
        return false;
      }

      string footerTitle =
        obj is RibbonButton ? ((RibbonButton)obj).ToolTipFooterTitle :
        obj is RibbonToggleButton ? ((RibbonToggleButton)obj).ToolTipFooterTitle :
        ((RibbonMenuButton)obj).ToolTipFooterTitle;

      // The leading space is required, so a footer ending in "F1" without a space before it does
      // not count.
      return footerTitle != null && footerTitle.Contains(" F1");
    }

    /// <summary>
    /// Returns false only when help is requested but the IsShowingHelpView flag is off or no
    /// "helpview" exists; in that case a full, not refresh-only, help lookup runs.
    /// </summary>
    public bool UpdateHelpViewState(string activeViewTag, bool isShowingHelpView)
    {
      IMainWindowView mainWindowView = mainWindow.MainView;

      if (!isShowingHelpView)
      {
        IDesktopView helpView = mainWindowView.GetView("helpview");

        if ((helpView != null) && helpView.IsViewVisible())
        {
          mainWindowView.RequestClose("helpview");
        }
      }
      else { // == true
        IDesktopView helpView = mainWindowView.GetView("helpview");

        if (IsShowingHelpView && helpView != null)
        {
          if (!helpView.IsViewVisible())
          {
            mainWindowView.ShowView("helpview", helpView.GetMainGrid());
          }

          // The pane is already open at this point, so only its content is refreshed.
          GetContextHelp(true, activeViewTag);
        }
        else {
          GetContextHelp(false, activeViewTag);
          return false;
        }
      }

      return true;
    }

    public void ShowHelpDesk()
    {
      WidgetUtil.RunAction(mainWindow, "help_desk");
    }

    /// <summary>
    /// Same upward walk as GetTooltipObject, but it stops at the first non-empty HelpKey.
    /// </summary>
    static string GetHelpKey(DependencyObject obj)
    {
      if (obj == null || obj is IMainWindowView)
      {
        return null;
      }

      string value = (string)obj.GetValue(HelpKeyProperty);

      if (!string.IsNullOrEmpty(value))
      {
        return value;
      }

      return GetHelpKey(VisualTreeHelper.GetParent(obj));
    }

    public static void SetHelpKey(DependencyObject obj, string value)
    {
      obj.SetValue(HelpKeyProperty, value);
    }

    public void AddHelpView(PerspectiveType type, IDesktopView helpView)
    {
      // Removing before adding keeps Add from throwing on a duplicate key, so a later call
      // replaces the earlier view.
      if (helpViewMap.ContainsKey(type))
      {
        helpViewMap.Remove(type);
      }

      helpViewMap.Add(type, helpView);
    }

    public Dictionary<PerspectiveType, IDesktopView> GetHelpViewMap()
    {
      // A copy is returned, so callers cannot change the internal map.
      return new Dictionary<PerspectiveType, IDesktopView>(helpViewMap);
    }
  }
}
