/*
 * Applies batches of NWidgetChange records to the WPF interface of a MainWindow. UpdateWidgets is
 * the entry point. It forwards CAD toolbar context changes and drops changes for dead views or
 * non-GUI targets. It then runs, in order, new-section fetching, form section cycling, card
 * creation and ModifyWidgets, which dispatches each remaining change by change type and widget
 * type to a per-widget helper. The ribbon tab is stored before these passes and restored after
 * them. Perspective switches, closing temporary views and desktop reset are deferred until the
 * whole batch has been applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxteTia.Bridge;
using IxteTia.Controls;
using IxteTia.Util;
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Util;
using Xceed.Wpf.Toolkit;
using Table=IxteTia.Controls.Table;
using MainWindowView = IxteTia.ControlsImpl.MainWindowView;
using PerspectiveUtil = MineLia.Controls.PerspectiveUtil;
using IDesktopView = MineLia.IDesktopView;

namespace IxteTia
{
	/// <summary>
	/// Keeps no state of its own besides the main window. Every helper reaches views, the view
	/// manager, the command manager, the dialog manager and the code editor model through that one
	/// reference.
	/// </summary>
	public class WidgetUpdateManager
	{
		private MainWindow mainWindow;

		public WidgetUpdateManager(MainWindow mainWindow)
		{
			this.mainWindow = mainWindow;
		}

		/// <summary>
		/// The pass order matters. GetNewSections creates missing sections and drops the changes a
		/// fetched section already carries. AddCards then creates cards and removes changes that
		/// belong to widgets inside a newly added card, mutating filteredList in place. Only what
		/// survives both passes reaches ModifyWidgets.
		/// </summary>
		public void UpdateWidgets(List<NWidgetChange> list)
		{
			List<NWidgetChange> filteredList = new List<NWidgetChange>();

			//Process CAD specific changes
			if (mainWindow.MainView.IsCadWindowView())
			{
				// Runs on the unfiltered list, so a toolbar context change reaches the external
				// bridge even if its view is dropped by the filter below.
				ProcessCadSpecificChanges(list);
			}

			//Filter changes for inactive views
			foreach (NWidgetChange change in list)
			{
				// A change survives only if its container is not among the dead views and it
				// targets the GUI. Everything else is discarded for the rest of the batch.
				if (!mainWindow.GetDeadViews().Contains(change.ViewContainer) && change.IsTargetGUI())
				{
					filteredList.Add(change);
				}
			}

			// Paired with RestoreCurrentRibbonTab at the end, so the tab recorded here brackets
			// every widget pass, including the ribbon visibility and selection changes made by
			// ModifyWidgets.
			mainWindow.MainView.StoreCurrentRibbonTab();

			//Find new sections/stacks and fill them with widgets from the server
			filteredList = GetNewSections(filteredList);

			//Update forms
			UpdateForms(filteredList);

			//Add new cards
			AddCards(filteredList);

			ModifyWidgets(filteredList);

			mainWindow.MainView.RestoreCurrentRibbonTab();
		}

		/// <summary>
		/// Public, but called from UpdateWidgets only when the main view is a CAD window. The Tag
		/// of every SELECT change on a RADIO widget tagged for the maincoretoolbar view is
		/// forwarded to the external bridge. UpdateSelect later handles the same change again by
		/// selecting the ribbon tab with that Tag.
		/// </summary>
		public void ProcessCadSpecificChanges(List<NWidgetChange> list)
		{
			foreach (NWidgetChange change in list)
			{
				if ("maincoretoolbar".Equals(change.ViewTag))
				{
					if (NWidgetChange.WidgetType.RADIO.Equals(change.GetWidgetType()))
					{
						if (NWidgetChange.ChangeType.SELECT.Equals(change.GetChangeType()))
						{
							mainWindow.MainView.ExternalBridge.ToolBarContextChanged(change.Tag);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies each change in list order through one if/else chain: desktop-level changes, form
		/// editor, method editor, deferred flags, desktop and view-container operations, and
		/// finally changes to individual form widgets. A continue inside the inner switch
		/// statements moves on to the next change in the foreach, not just out of the switch.
		/// </summary>
		private void ModifyWidgets(List<NWidgetChange> list)
		{
			// Deferred values collected during the loop. If a batch carries several PERSPECTIVE
			// changes, each overwrites the previous one, so only the last is applied after the
			// loop.
			PerspectiveUtil.PerspectiveType? widgetChangePerspective = null;
            var closeTemporaryWindows = false;
			var resetDesktop = false;

			foreach (NWidgetChange change in list)
			{
				// First handle changes that are processed by the NOS.
				if (NWidgetChange.ChangeType.DESKTOP_VISIBLE.Equals(change.GetChangeType()))
				{
					// The value is compared with the exact string "True". Any other text,
					// including "true" or an empty string, hides the desktop; the recording-code
					// flag below follows the same rule.
					mainWindow.MainView.SetVisible(change.GetValue() == "True");
				}
				else if (NWidgetChange.ChangeType.DESKTOP_TITLE.Equals(change.GetChangeType()))
				{
					mainWindow.MainView.SetTitle(change.GetValue());
				}
				else if (NWidgetChange.ChangeType.DESKTOP_ICON.Equals(change.GetChangeType()))
				{
					mainWindow.MainView.SetIcon(change.GetValue());
				}
				else if (NWidgetChange.ChangeType.FACTORY_SETTINGS.Equals(change.GetChangeType()))
				{
					mainWindow.RevertToFactorySettings();
				}
				else if (NWidgetChange.ChangeType.IS_RECORDING_CODE.Equals(change.GetChangeType()))
				{
					if (change.GetValue().Equals("True"))
					{
						mainWindow.MainView.SetIsRecordingCode(true);
					}
					else
					{
						mainWindow.MainView.SetIsRecordingCode(false);
					}
				}

				// Then handles changes that are processed by the GUI.
				else if (NWidgetChange.WidgetType.FORMEDITOR.Equals(change.GetWidgetType()))
				{
					// GET_OPEN_EDITORS is the only form editor change handled here. Every other
					// FORMEDITOR change is passed whole to the view manager.
					if (change.GetChangeType().Equals(NWidgetChange.ChangeType.GET_OPEN_EDITORS))
					{
						// Open the form editor
                        var mainWindowView = mainWindow.MainView as MainWindowView;
                        if (mainWindowView != null)
                        {
                            mainWindowView.HandleOpenEditorsRequest();
                        }
                        else
                        {
                            // When the main view is not a MainWindowView, the request is answered
                            // by running a WidgetDataCommand with an empty string list through the
                            // command manager.
                            mainWindow.CommandManager.Run(new WidgetDataCommand(mainWindow, new List<string>(), null));
                        }
					}
					else
					{
						// Update form editor
						mainWindow.ViewManager.ApplyFormEditorChanges(change);
					}
				}
				else if (NWidgetChange.ChangeType.METHODEDITOR.Equals(change.GetChangeType()))
				{
					mainWindow.CodeEditorModel.ApplyChanges(change.MethodEditor);
				}
				else if (NWidgetChange.ChangeType.METHODEDITORCOMMAND.Equals(change.GetChangeType()))
				{
					mainWindow.CodeEditorModel.ApplyCommand(change.ViewTag, change.PathTag, change.GetValue());
				}
				else if (NWidgetChange.ChangeType.PERSPECTIVE.Equals(change.GetChangeType()))
				{
					// Only recorded here. The actual switch happens after the loop, once every
					// other change in the batch has been applied.
					widgetChangePerspective = PerspectiveUtil.String2Type(change.GetValue());
				}
				else if (NWidgetChange.ChangeType.RESET_DESKTOP.Equals(change.GetChangeType()))
				{
					// Defer reset desktop until the change of perspective is done
					resetDesktop = true;
				}
				else if (NWidgetChange.ChangeType.CLOSE_TEMPORARY_VIEWS.Equals(change.GetChangeType()))
				{
				    // Acted on after the loop, in the deferral block that follows the perspective
				    // switch.
				    closeTemporaryWindows = true;
				}
				else
				{
					// View
					if (NWidgetChange.WidgetType.DESKTOP.Equals(change.GetWidgetType()))
					{
						// DESKTOP changes other than the two cycle types and ACTIVATE do nothing.
						// In every case the continue keeps them from reaching the form widget
						// lookup below.
						if (NWidgetChange.ChangeType.CYCLE_TO_PREVIOUS.Equals(change.GetChangeType()))
						{
							mainWindow.MainView.CycleView(true);
						}
						else if (NWidgetChange.ChangeType.CYCLE_TO_NEXT.Equals(change.GetChangeType()))
						{
							mainWindow.MainView.CycleView(false);
						}
						else if (NWidgetChange.ChangeType.ACTIVATE.Equals(change.GetChangeType()))
						{
							mainWindow.MainView.Activate();
						}
						continue;
					}

					// NView
					if (NWidgetChange.WidgetType.VIEW.Equals(change.GetWidgetType()))
					{
						// A HIDE aimed at the fullwindow container is skipped entirely. That
						// container is closed only through HIDE_CONTAINER below, and only in a CAD
						// window view.
						if (NWidgetChange.ChangeType.HIDE.Equals(change.GetChangeType()) && "fullwindow".Equals(change.ViewContainer))
						{
						    continue;
						}

						switch (change.GetChangeType())
						{
							case NWidgetChange.ChangeType.ACTIVATE:
							{
								mainWindow.MainView.ActivateView(change.ViewContainer, ViewUtil.ShowViewOperation.NORMAL, null);

								// Activate any associated dialogs
								if (mainWindow.DialogViewManager.NonModalWindows.ContainsKey(change.ViewContainer))
								{
									// NonModalWindows maps the container tag to a key of Windows.
									// The second lookup therefore finds the non-modal dialog
									// window tied to this view and activates it as well.
									mainWindow.DialogViewManager.Windows[mainWindow.DialogViewManager.NonModalWindows
										[change.ViewContainer]].Activate();
								}
								break;
							}
                            case NWidgetChange.ChangeType.ACTIVATE_NOFOCUS:
							{
								// ACTIVATE_NOFOCUS differs from ACTIVATE only in the show
								// operation, FLASH instead of NORMAL, and it does not touch
								// associated dialogs.
								mainWindow.MainView.ActivateView(change.ViewContainer, ViewUtil.ShowViewOperation.FLASH, null);
								break;
							}
							case NWidgetChange.ChangeType.HIDE_CONTAINER:
							{
								// The full window may be currently closed and thus doesn't exist
								if (mainWindow.MainView.IsCadWindowView() &&
								    "fullwindow" == change.ViewContainer)
								{
									mainWindow.MainView.CloseView(change.ViewContainer);
								}
								break;
							}
							case NWidgetChange.ChangeType.KILL:
							case NWidgetChange.ChangeType.REMOVE_VIEW:
							{
								// KILL and REMOVE_VIEW share this handling: the canvases of this
								// view tag inside the container's view are disposed. A missing
								// view leaves nothing to dispose, and the continue moves on to the
								// next change.
								IDesktopView view = mainWindow.MainView.GetView(change.ViewContainer);
								if (view == null)
								{
									continue;
								}
								mainWindow.DisposeCanvases(view, change.ViewTag);
								break;
							}
							case NWidgetChange.ChangeType.HIDE:
							{
								if ("dialog".Equals(change.ViewContainer))
								{
									// The logic is that this should only really happen if the server decides that
									// a modal dialog is no longer required. Therefore, always set this status
									// to dialog not required to prevent a server restart.
									mainWindow.DialogViewManager.HideDialogViewWindow(change.ViewTag);
								}
								else if (mainWindow.DialogViewManager.IsNonModalContainer(change.ViewContainer))
								{
									// Treat modeless dialogs as dialogs, not as windows
									mainWindow.DialogViewManager.CloseNonModalWindow(change.ViewContainer);
								}
								else
								{
									// Ordinary views, neither the dialog container nor a
									// registered non-modal container, are closed by their
									// container tag.
									mainWindow.MainView.CloseView(change.ViewContainer);
								}
								break;
							}
							case NWidgetChange.ChangeType.ICON:
							{
								IDesktopView localView = mainWindow.MainView.GetView(change.ViewContainer);
								// ICON, TEXT and SET_VIEW_FOCUS all look up the container's view
								// first and silently skip the change when no such view exists.
								if (localView == null)
								{
									continue;
								}
								localView.SetIcon(change.GetValue());
								break;
							}
							case NWidgetChange.ChangeType.MOVE_TO_VIEW:
							{
								mainWindow.MainView.MoveViewToView(change.ViewTag, change.GetValue());
								break;
							}
							case NWidgetChange.ChangeType.TEXT:
							{
								IDesktopView titleView = mainWindow.MainView.GetView(change.ViewContainer);
								if (titleView == null)
								{
									continue;
								}
								titleView.SetTitle(change.GetValue());
								break;
							}
							case NWidgetChange.ChangeType.SET_VIEW_FOCUS:
							{
								IDesktopView focusView = mainWindow.MainView.GetView(change.ViewContainer);
								if (focusView == null)
								{
									continue;
								}
								focusView.SetFocus();
								break;
							}
							case NWidgetChange.ChangeType.SEND_SHOW_COMMAND:
							{
								// The show request is not applied locally. An OpenCloseViewCommand
								// with this view tag as the only entry of the first array, and an
								// empty second array, is run through the command manager.
								mainWindow.CommandManager.Run(new OpenCloseViewCommand(mainWindow, new string[] { change.ViewTag }, new string[0]));
								break;
							}
							case NWidgetChange.ChangeType.STACK:
							{
								mainWindow.MainView.StackViews(change.ViewTag);
								break;
							}
							case NWidgetChange.ChangeType.TILE_HORIZONTALLY:
							{
								// TILE_HORIZONTALLY passes false and TILE_VERTICALLY passes true
								// as the second argument of TileView.
								mainWindow.MainView.TileView(change.ViewTag, false);
								break;
							}
							case NWidgetChange.ChangeType.TILE_VERTICALLY:
							{
								mainWindow.MainView.TileView(change.ViewTag, true);
								break;
							}
						}
						continue;
					}

					// All other widgets belong to a form
					FrameworkElement control = mainWindow.ViewManager.GetLogicalControl(change.PathTag, change.ViewTag, change.ViewContainer);
					if (control == null)
					{
						continue;
					}
					string value = change.GetValue();

					// The control's Tag must hold a WidgetPath. IsMute is raised for the whole
					// update and lowered in the finally block, so it is reset even if a helper
					// throws.
					WidgetPath path = (WidgetPath)control.Tag;
					path.IsMute = true;

					try
					{
						// A change type without a case here does nothing to the control apart from
						// the mute toggle around it.
						switch (change.GetChangeType())
						{
							case NWidgetChange.ChangeType.LISTITEMS:
							case NWidgetChange.ChangeType.LISTBOX_DELTA:
							{
								UpdateListItems(change, control);
								break;
							}
							case NWidgetChange.ChangeType.BACKGROUND:
							{
								UpdateBackground(change, control);
								break;
							}
							case NWidgetChange.ChangeType.EDITABLE:
							{
								// EDITABLE only has an effect on TextBox controls;
								// SetWidgetEditable ignores every other type.
								bool editable = value.Equals("True");
								SetWidgetEditable(control, editable);
								break;
							}
							case NWidgetChange.ChangeType.ENABLE:
							{
								bool enabled = value.Equals("True");
								// The ribbon tab enable map is updated for every control before
								// the enable state itself is applied, whichever branch below is
								// taken.
								mainWindow.UpdateRibbonTabEnableMap(control, enabled);

								// Quick access menu entries are recognised by a name starting with
								// the DEFAULT action context followed by "quickmenu". Their enable
								// state goes through the main view instead of IsEnabled.
								if (control.Name != null && control.Name.StartsWith(NAction.ActionContextType.DEFAULT.ToString() + "quickmenu"))
								{
									mainWindow.MainView.SetQuickAccessMenuItemEnable(control, enabled);
								}
								else
								{
									control.IsEnabled = enabled;
								    // Label panels are special as they can have child WidgetSet. The IsEnabled property is false
								    // for all children of the panel, even the set. This explicitly set the enabled state of the set.
								    AttachedProperties.SetWidgetSetEnabledState(control, enabled);
								}
								break;
							}
							case NWidgetChange.ChangeType.FOCUS:
							{
								// If the widget's container is not the active view and is not the
								// dialog container, the view is activated with the control passed
								// along. Otherwise focus is set on the control directly.
								if (!mainWindow.MainView.GetActiveView().Equals(change.ViewContainer) && !"dialog".Equals(change.ViewContainer))
								{
									mainWindow.MainView.ActivateView(change.ViewContainer, ViewUtil.ShowViewOperation.NORMAL,
											control);
								}
								else
								{
									mainWindow.SetFocus(control);
								}

								if (NWidgetChange.WidgetType.TABLE.Equals(change.GetWidgetType()))
								{
									// For tables, editing starts at the cell given by the first
									// two entries of ValueIntArray, so a FOCUS change on a TABLE
									// must carry at least two integers.
									Table table =(Table) control;
								    // First part of workaround for bug introduced in 4.3, but exposed in XT642
								    // Start editing of a table widget when the widget gets focus
								    table.StartEditing(change.ValueIntArray[0], change.ValueIntArray[1]);
								}
								break;
							}
							case NWidgetChange.ChangeType.FOREGROUND:
							{
								UpdateForeground(change, control);
								break;
							}
							case NWidgetChange.ChangeType.ICON:
							{
								UpdateIcon(control, value, change.ValueIcon);
								break;
							}
							case NWidgetChange.ChangeType.MAX_CHARS:
							{
								UpdateMaxChars(change, control);
								break;
							}
							case NWidgetChange.ChangeType.MENU:
							{
								UpdateMenu(change, control);
								break;
							}
							case NWidgetChange.ChangeType.BORDER_TEXT:
							{
								UpdateCheckBorderText(change, control);
								break;
							}
							case NWidgetChange.ChangeType.TEXT:
							{
								UpdateText(change, control);
								break;
							}
							case NWidgetChange.ChangeType.COMPILE_ERRORS:
							{
								UpdateCodeAreaSetErrors(change, control);
								break;
							}
							case NWidgetChange.ChangeType.REFRESH:
							{
								UpdateRefresh(change, control);
								break;
							}
							case NWidgetChange.ChangeType.APPEND:
							{
								UpdateAppendText(change, control);
								break;
							}
							case NWidgetChange.ChangeType.INSERT:
							{
								UpdateInsertText(change, control, mainWindow);
								break;
							}
							case NWidgetChange.ChangeType.TEXT_ENCLOSE:
							{
								UpdateEncloseText(change, control);
								break;
							}
							case NWidgetChange.ChangeType.TOOLBAR:
							{
								UpdateToolBar(change, control);
								break;
							}
							case NWidgetChange.ChangeType.TOOLTIP:
							{
								UpdateToolTip(control, value);
								break;
							}
							case NWidgetChange.ChangeType.VISIBLE:
							{
								// Hiding always collapses the control, so it gives up its layout
								// space rather than keeping it as Visibility.Hidden would.
								bool visible = value.Equals("True");
								if (visible)
								{
									// Workaround for bug in ribbon control that incorrectly enables context tabs.
									// Fixed in the 3.5.5 control.
									// See bug: XT-5902
									CsRibbonTab cur = (control as CsRibbonTab);
									// AllowNextContextualTabSwitch is called only when a
									// contextual ribbon tab goes from not visible to visible while
									// its Ribbon is not minimized. Tabs that are already visible,
									// and other controls, just have Visibility set. The Parent
									// cast needs the tab to sit directly in a Ribbon.
									if (null != cur &&
											cur.IsContextualTab &&
											!((System.Windows.Controls.Ribbon.Ribbon)cur.Parent).IsMinimized &&
											Visibility.Visible != control.Visibility)
									{
										mainWindow.MainView.AllowNextContextualTabSwitch();
									}
									control.Visibility = Visibility.Visible;
								}
								else
								{
									control.Visibility = Visibility.Collapsed;
								}
								break;
							}
							case NWidgetChange.ChangeType.VALUE:
							{
								UpdateValue(change, control, value);
								break;
							}
							case NWidgetChange.ChangeType.SCROLL_TO_END:
							{
								UpdateScrollToEnd(control);
								break;
							}
							case NWidgetChange.ChangeType.SELECT:
							{
								UpdateSelect(change, control);
								break;
							}
							case NWidgetChange.ChangeType.SLIDER_MIN:
							{
								UpdateSliderLimit(change, control, false);
								break;
							}
							case NWidgetChange.ChangeType.SLIDER_MAX:
							{
								UpdateSliderLimit(change, control, true);
								break;
							}
							case NWidgetChange.ChangeType.SORTING:
							{
								UpdateSorting(change, control);
								break;
							}
							case NWidgetChange.ChangeType.TAB:
							{
								UpdateTab(change, control, mainWindow.ViewManager.IsDialogContainer(change.ViewContainer));
								break;
							}
							case NWidgetChange.ChangeType.TOOLITEMS:
							{
								UpdateToolItems(change, control, mainWindow.ViewManager.IsDialogContainer(change.ViewContainer));
								break;
							}
							case NWidgetChange.ChangeType.TREE_DELTA:
							{
								UpdateTreeDelta(change, control);
								break;
							}
							case NWidgetChange.ChangeType.TABLE_DELTA:
							{
								UpdateTableDelta(change, control);
								break;
							}
							case NWidgetChange.ChangeType.ADD_ROW:
							{
								AddRow(change, control);
								break;
							}
							case NWidgetChange.ChangeType.SET_ROW:
							{
								SetRow(change, control);
								break;
							}
							case NWidgetChange.ChangeType.REMOVE_ROW:
							{
								RemoveRow(change, control);
								break;
							}
							case NWidgetChange.ChangeType.ADD_COLUMNS:
							{
								AddColumns(change, control);
								break;
							}
							case NWidgetChange.ChangeType.SETLOCATION:
							{
								// The three navigation cases differ: SETLOCATION and SETPAGE go
								// through BrowserUtil, while SETURLSTRING calls
								// WebBrowser.Navigate with the raw value.
								BrowserUtil.NavigateToURI(unWrapBrowserWidget(control), value);
								break;
							}
							case NWidgetChange.ChangeType.SETURLSTRING:
							{
								unWrapBrowserWidget(control).Navigate(value);
								break;
							}
							case NWidgetChange.ChangeType.SETPAGE:
							{
								BrowserUtil.NavigateToStringSafe(
										unWrapBrowserWidget(control), value);
								break;
							}
							case NWidgetChange.ChangeType.BACK:
							{
								WebBrowser browser = unWrapBrowserWidget(control);
								// BACK and FORWARD do nothing when the browser has no history
								// entry in that direction.
								if (browser.CanGoBack)
								{
									browser.GoBack();
								}
								break;
							}
							case NWidgetChange.ChangeType.FORWARD:
							{
								WebBrowser browser = unWrapBrowserWidget(control);
								if (browser.CanGoForward)
								{
									browser.GoForward();
								}
								break;
							}
							case NWidgetChange.ChangeType.COOKIE:
							{
								BrowserUtil.setCookie(unWrapBrowserWidget(control), change.ValueArray);
								break;
							}
						}
					}
					finally
					{
						path.IsMute = false;
					}
				}
			}

			// Handle deferrals
			{
                // Runs once, after every change in the list has been processed, so the perspective
                // switch, closing temporary views and desktop reset see the widgets as the rest of
                // the batch left them. Reset comes last, after any perspective change, as the
                // RESET_DESKTOP comment requires.
                if (widgetChangePerspective != null)
                {
                    // mainWindow.MainView.GetPerspective() can briefly return null while changing perspective but this should
                    // never happen if the new perspective is what we want. Therefore, we fall back on the default if the current
                    // value is null.
                    PerspectiveUtil.PerspectiveType oldPerspective = PerspectiveUtil.PerspectiveType.HOME;
                    PerspectiveUtil.PerspectiveType? oldPerspective2 = mainWindow.MainView.GetPerspective();
                    if (oldPerspective2 != null)
                    {
                        oldPerspective = (PerspectiveUtil.PerspectiveType) mainWindow.MainView.GetPerspective();
                    }
                    // Three cases. Entering full window always uses EnterFullWindowMode. Leaving
                    // it uses LeaveFullWindowMode; for example, old FULLWINDOW_PERSPECTIVE with
                    // new HOME calls LeaveFullWindowMode(HOME). Any other pair is a plain
                    // SetPerspective.
                    if (widgetChangePerspective == PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE)
                    {
                        mainWindow.EnterFullWindowMode();
                    }
                    else if (oldPerspective == PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE)
                    {
                        mainWindow.LeaveFullWindowMode(widgetChangePerspective);
                    }
                    else
                    {
                        mainWindow.MainView.SetPerspective(widgetChangePerspective);
                    }

                    // Temporary views are closed only after the new perspective has been set.
                    if (closeTemporaryWindows)
                    {
                        closeTemporaryViews();
                    }
                }
				if (resetDesktop)
				{
					mainWindow.MainView.ResetDesktop();
				}
			}
		}

		/// <summary>
		/// Only TextBox controls respond; any other control type is left unchanged. IsReadOnly is
		/// set to the inverse of editable, and the parent's layout is updated at once. The parent
		/// must be a FrameworkElement for the cast to succeed.
		/// </summary>
		private void SetWidgetEditable(FrameworkElement control, Boolean editable)
		{
			if (control is TextBox)
			{
				TextBox tf = (TextBox) control;
				tf.IsReadOnly = !editable;
				// Promote the update so that the scrollbar may be updated
				((FrameworkElement) tf.Parent).UpdateLayout();
			}
		}

		/// <summary>
		/// Browser widgets appear in two shapes: a WebBrowser itself, or a Panel whose first child
		/// is the WebBrowser. Anything else makes the casts throw.
		/// </summary>
		private static WebBrowser unWrapBrowserWidget(FrameworkElement control)
		{
			// Set the web browser from control
			WebBrowser browser = control as WebBrowser;
			if (browser == null)
			{
				browser = (WebBrowser) (((Panel) control).Children[0]);
			}
			return browser;
		}
		
		/// <summary>
		/// REFRESH is only handled for an ExpressionTreeFilterView; the cast throws for any other
		/// control type.
		/// </summary>
		private void UpdateRefresh(NWidgetChange change, FrameworkElement control)
		{
			((ExpressionTreeFilterView) control).RefreshMenu();
		}

	    /// <summary>
	    /// Collects the temporary view keys of every perspective definition into one set, so a key
	    /// shared by several perspectives is handled once. The testrunner key is left out, and each
	    /// view returned by GetViewsStartingWith for a remaining key is closed by its container
	    /// tag.
	    /// </summary>
	    private void closeTemporaryViews()
		{
			HashSet<string> temporaryViews = new HashSet<string>();
	        foreach (MineLia.Controls.PerspectiveDefinition perspective in mainWindow.MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition.Values)
	        {
	            temporaryViews.UnionWith(perspective.TemporaryViews.Keys);
	        }
		    temporaryViews.Remove("testrunner");

            foreach (string viewPrefix in temporaryViews)
			{
				foreach (MineLia.IDesktopView view in mainWindow.MainView.GetViewsStartingWith(viewPrefix))
				{
					mainWindow.MainView.CloseView(view.GetViewContainerTag());
				}
			}
		}

		/// <summary>
		/// Builds a new NWidgetToWpf bound to the container's view, with the dialog flag worked out
		/// by the caller, and adds the change's tab to the TabPane.
		/// </summary>
		private void UpdateTab(NWidgetChange change, FrameworkElement control, bool inDialogBox)
		{
			TabPane tf = (TabPane) control;
			NWidgetToWpf NWidgetToWpf = new NWidgetToWpf(mainWindow, mainWindow.MainView.GetView(change.ViewContainer),
					change.ViewContainer,
					change.ViewTag, inDialogBox);
			NWidgetToWpf.AddTabToTabbedPane(tf, change.Tab);
		}

		/// <summary>
		/// The grid is muted while the table model applies the deltas and unmuted in the finally
		/// block. AddRow, SetRow, RemoveRow and AddColumns follow the same pattern.
		/// </summary>
		private static void UpdateTableDelta(NWidgetChange change, FrameworkElement control)
		{
			Table table = (Table) control;
			TableModel tableModel = (TableModel) table.DataContext;
            table.TableGrid.IsMute = true;
            try
            {
                tableModel.ApplyChanges(table, change.TableDeltas);
            }
            finally
            {
                table.TableGrid.IsMute = false;
            }
        }

		/// <summary>
		/// The tree's DataContext must be a MultiTreeViewModel; the tree change is applied to the
		/// model, not to the view.
		/// </summary>
		private static void UpdateTreeDelta(NWidgetChange change, FrameworkElement control)
		{
			MultiTreeView tree = (MultiTreeView) control;
			MultiTreeViewModel data = (MultiTreeViewModel) tree.DataContext;
			data.ApplyChanges(change.TreeChange);
		}

		private static void UpdateToolBar(NWidgetChange change, FrameworkElement control)
		{
			StackPanel toolbarStack = (StackPanel) control;

			foreach (UIElement element in toolbarStack.Children)
			{
				SimpleToolBar toolbar = element as SimpleToolBar;
				if (toolbar != null)
				{
					// Shows the one SimpleToolBar whose Name matches the widget name derived from
					// the value and collapses every other SimpleToolBar in the stack. Children of
					// other types keep their visibility. If no toolbar matches, all of them end up
					// collapsed.
					if (toolbar.Name == WidgetUtil.GetWidgetName(change.GetValue()))
					{
						toolbar.Visibility = Visibility.Visible;
					}
					else
					{
						toolbar.Visibility = Visibility.Collapsed;
					}
				}
			}
		}

		/// <summary>
		/// The ribbon quick access toolbar is rebuilt by the main view from the menu. Any other
		/// control must be a SimpleToolBar, which is filled by a new NWidgetToWpf created without a
		/// view.
		/// </summary>
		private void UpdateToolItems(NWidgetChange change, FrameworkElement control, bool inDialogBox)
		{
			NMenu menu = change.Toolbar;
			if (control is RibbonQuickAccessToolBar)
			{
				mainWindow.MainView.UpdateRibbonQuickAccessToolbar(menu);
			}
			else
			{
				SimpleToolBar toolbar = (SimpleToolBar) control;

				NWidgetToWpf widgetToWpf = new NWidgetToWpf(mainWindow, null, change.ViewContainer,
						change.ViewTag, inDialogBox);
				widgetToWpf.FillToolbar(toolbar, menu);
			}
		}

		/// <summary>
		/// Selection is interpreted per widget type: tab panes by PathTag, trees by a value array,
		/// toggle buttons by the "True" string, and radio buttons in the maincoretoolbar view as
		/// ribbon tabs. Other widget types are ignored.
		/// </summary>
		private void UpdateSelect(NWidgetChange change, FrameworkElement control)
		{
			NWidgetChange.WidgetType widgetType = change.GetWidgetType();
			if (NWidgetChange.WidgetType.TABBEDPANE.Equals(widgetType))
			{
				TabPane tabPane = control as TabPane;
				if (tabPane != null)
				{
					foreach (TabItem tabItem in tabPane.Items)
					{
						// A tab is selected only when it is not already the selected item.
						// ProcessingChangeFromServer is set before SelectedItem changes, so the
						// flag is already up when the selection handlers run.
						if (((WidgetPath) tabItem.Tag).PathTag == change.GetValue() && tabPane.SelectedItem != tabItem)
						{
							tabPane.ProcessingChangeFromServer = true;
							tabPane.SelectedItem = tabItem;
						}
					}
				}
			}
			else if (NWidgetChange.WidgetType.TREE.Equals(widgetType))
			{
				MultiTreeView multiTree = (MultiTreeView) control;
				MultiTreeViewModel multiTreeData = (MultiTreeViewModel) multiTree.DataContext;
				// The tree model's Mute flag brackets SetSelection and is lowered in the finally
				// block, even if the selection throws.
				multiTreeData.Mute = true;
				try
				{
					multiTreeData.SetSelection(change.ValueArray, true);
				}
				finally
				{
					multiTreeData.Mute = false;
				}
			}
			else if (NWidgetChange.WidgetType.TOGGLE_BUTTON.Equals(widgetType))
			{
				// Each toggle type is tested separately because each is cast to set IsChecked. A
				// toggle change for a control of any other type does nothing.
				if (control is ToolBarButton)
				{
					ToolBarButton otb = control as ToolBarButton;
					otb.IsChecked = change.GetValue().Equals("True");
				}
				else if (control is RibbonToggleButton)
				{
					RibbonToggleButton trb = control as RibbonToggleButton;
					trb.IsChecked = change.GetValue().Equals("True");
				}
				else if (control is RibbonSplitButton)
				{
					RibbonSplitButton trb = control as RibbonSplitButton;
					trb.IsChecked = change.GetValue().Equals("True");
				}
			}
			else if (NWidgetChange.WidgetType.RADIO.Equals(widgetType))
			{
				if ("maincoretoolbar" == change.ViewTag)
				{
					mainWindow.MainView.SelectRibbonTab(change.Tag);
				}
			}
		}

		private static void UpdateSliderLimit(NWidgetChange change, FrameworkElement control, bool isMax)
		{
			var slider = control as Slider;
			if (slider != null)
			{
				if (isMax)
				{
					// Only one limit changes per call. Ticks are then rebuilt at every integer
					// strictly between the limits; for example, Minimum 0 and Maximum 5 give ticks
					// 1, 2, 3 and 4. A range of one or less gives an empty collection.
					slider.Maximum = change.ValueInt;
				}
				else
				{
					slider.Minimum = change.ValueInt;
				}
				DoubleCollection ticks = new DoubleCollection();
				for (double tick = slider.Minimum + 1; tick < slider.Maximum; tick++)
				{
					ticks.Add(tick);
				}
				slider.Ticks = ticks;
			}
		}

		private static void UpdateSorting(NWidgetChange change, FrameworkElement control)
		{
			Table table = control as Table;
			if (table != null)
			{
				table.SetSortedColumn(change.ValueInt);
			}
		}

		public static void UpdateToolTip(FrameworkElement control, String value)
		{
			// A null or empty value removes the tooltip; anything else is wrapped in a new
			// ToolTip. ShowOnDisabled is set in both cases, so the tooltip also appears while the
			// control is disabled.
			if (value == null || value.Count() == 0)
			{
				control.ToolTip = null;
			}
			else
			{
				ToolTip tt = new ToolTip();
				tt.Content = value;
				control.ToolTip = tt;
			}
			ToolTipService.SetShowOnDisabled(control, true);
		}

		private static void UpdateCodeAreaSetErrors(NWidgetChange change, FrameworkElement control)
		{
			((ICodeArea) control).SetErrors(change.ValueMatrix);
		}

		/// <summary>
		/// The most specific control types are tested first. RibbonToggleButton is itself a
		/// ButtonBase, so it must come before the ButtonBase branch to set its Label rather than
		/// its Content. Controls matching no branch are left unchanged.
		/// </summary>
		private static void UpdateText(NWidgetChange change, FrameworkElement control)
		{
			if (control is ToolBarButton)
			{
				ToolBarButton dropDownButton = (ToolBarButton) control;
				dropDownButton.Text = change.GetValue();
			}
			else if(control is RibbonApplicationMenuItem)
            {
                // A menu item whose Header is a TextBlock keeps that TextBlock and only its Text
                // changes. Otherwise the Header is replaced by the plain string.
                if (((RibbonApplicationMenuItem)control).Header is TextBlock)
                {
                    ((TextBlock)((RibbonApplicationMenuItem)control).Header).Text = change.GetValue();
                }
                else
		        {
                    ((RibbonApplicationMenuItem)control).Header = change.GetValue();
		        }
			}
			else if (control is RibbonMenuButton)
			{
				RibbonMenuButton ribbonButton = (RibbonMenuButton) control;
				ribbonButton.Label = change.GetValue();
			}
			else if (control is RibbonToggleButton)
			{
				RibbonToggleButton ribbonButton = (RibbonToggleButton) control;
				ribbonButton.Label = change.GetValue();
			}
			else if (control is CsRibbonTab)
			{
				CsRibbonTab tab = (CsRibbonTab) control;
				tab.Header = change.GetValue();
			}
			else if (control is RibbonToolBarButton)
			{
				RibbonToolBarButton ribbonButton = (RibbonToolBarButton) control;
				ribbonButton.Text = change.GetValue();
			}
			else if (control is ButtonBase)
			{
				ButtonBase normalButton = (ButtonBase) control;
				normalButton.Content = change.GetValue();
			}
			else if (control is TextBlock)
			{
				TextBlock textBlock = (TextBlock) control;
				textBlock.Text = change.GetValue();
			}
			else if(control is Divider)
			{
				((Divider) control).Text = change.GetValue();
			}
			else if (control is EquationLabel)
			{
				((EquationLabel) control).Equation = change.GetValue();
			}
		}

		private static void UpdateCheckBorderText(NWidgetChange change, FrameworkElement control)
		{
			// Applies only to a CheckBorderPanel, where the value becomes the check box content;
			// other controls are ignored.
			CheckBorderPanel p = control as CheckBorderPanel;
			if (p != null)
			{
				p.CheckBoxContent = change.GetValue();
			}
		}

		private static void UpdateAppendText(NWidgetChange change, FrameworkElement control)
		{
			// The timer wraps the whole append. Its description records whether the box was
			// read-only and how many characters were appended, and the timer is written to the
			// trace log even when the control is not a TextArea.
			TimerGroup tr = new TimerGroup("UpdateAppendText");

			TextArea textArea = control as TextArea;
			if (textArea != null)
			{
				TextBox textfield = textArea.TextAreaBox;
				int maximum = textArea.MaxCharacters;
				string appendValue = change.GetValue();
				// Trim the text if the new appended text overshoots the max valu.
				if (maximum > 0)
				{
					// Trimming applies only when MaxCharacters is positive. If the appended text
					// alone exceeds the limit, its last maximum characters are kept and the old
					// text is cleared; for example, maximum 100 and 150 new characters keep the
					// last 100 and an empty box.
					if (appendValue.Count() > maximum)
					{
						// Trim as much old text as new text is inserted
						appendValue = appendValue.Substring(appendValue.Count() - maximum);
						textArea.TextAreaBox.Text = "";
					}
					else
					{
						// The old text is shortened only when it already exceeds the limit before
						// this append. For example, maximum 1000, old length 1200 and 50 new
						// characters give trimLength 100 + 50 = 150, leaving 1050 old characters
						// before the append. If trimLength reached the old length, only 10% of the
						// maximum would be cut.
						int tfTextLength = textArea.TextAreaBox.Text.Count();
						// if too big, trim off some on the beginning of the existing text
						if (tfTextLength > maximum)
						{
							// If too much will still remain, trim the text so that only 10% will remain after concatenation.
							int trimLength = (int)(.1 * maximum) + appendValue.Count();
							// But if even that will still be too much, just
							// cut back the same amount as is inserted.
							if (trimLength >= tfTextLength)
							{
								trimLength = (int)(maximum * .1);
							}
							string text = textArea.TextAreaBox.Text;
							textArea.TextAreaBox.Text = text.Substring(trimLength);
						}
					}
				}

				// Append to text area and record in trace log
				if (textfield.IsReadOnly)
				{
					tr.Description = "ReadOnly";
					textArea.TextAreaBox.AppendText(appendValue);
					tr.Description += ", DeltaLen=" + appendValue.Length;
				}
				else
				{
						// XT-18417 - focus set before appending text
					textfield.Focus();
					// An editable box takes focus before the append, and the caret is then moved
					// to the end of the text.
					textfield.AppendText(appendValue);
					// XT-18417 - text box scrolled to bottom after text is appended
					textfield.SelectionStart = textfield.Text.Length;
					tr.Description = "DeltaLen=" + appendValue.Length;
                }

				// PreviousValue is kept equal to the box text after every append, the same way
				// UpdateInsertText and the TEXTAREA value case keep it.
				textArea.PreviousValue = textArea.TextAreaBox.Text;
			}
			tr.Stop();
			TimerUtil.GetInstance().UpdateLog(tr, "\n");
		}

		private static void UpdateMaxChars(NWidgetChange change, FrameworkElement control)
		{
			TextArea textArea = control as TextArea;
			if (textArea != null)
			{
				// The stored limit is read by UpdateAppendText; zero or a negative value turns
				// trimming off there.
				textArea.MaxCharacters = change.ValueInt;
			}
		}

		private static void UpdateInsertText(NWidgetChange change, FrameworkElement control, MainWindow mainWindow)
		{
			if (control is TextBox || control is TextArea)
			{
				// A TextArea is handled through its inner TextBox. The widget is recorded as the
				// last text field touched and given focus before the text is edited.
				TextBox textField = control is TextArea ? ((TextArea)control).TextAreaBox : (TextBox)control;
				mainWindow.LastTextFieldMouseDown = WidgetUtil.GetWidgetFullPathTag(textField);
				// Force focus so that when the caret does insertion moves it will be in the widget we insert to.
				textField.Focus();

				// Replaces the current selection with the value and puts the caret after it. For
				// example, "abcdef" with SelectionStart 2 and SelectionLength 2, inserting "XY",
				// becomes "abef", then "abXYef", with the caret at 4.
				int caretIndex = textField.SelectionStart;
				String tfText = textField.Text;
				// Remove any potential selection
				tfText = tfText.Remove(caretIndex, textField.SelectionLength);
				// Insert at carat
				tfText = tfText.Insert(caretIndex, change.GetValue());

				textField.Text = tfText;
				// Update Caret
				textField.SelectionStart = caretIndex + change.GetValue().Length;

				if (control is TextArea)
				{
					((TextArea)control).PreviousValue = textField.Text;
				}
			}
			else if (control is Table)
			{
				Table table = (Table)control;
				table.InsertText(change.GetValue());
			}
			else if (control is StyledTextArea)
			{
				StyledTextArea styledTextArea = (StyledTextArea)control;
				styledTextArea.InsertText(change.GetValue());
			}
		}

		private static void UpdateEncloseText(NWidgetChange change, FrameworkElement control)
		{
			StyledTextArea textArea = control as StyledTextArea;
			if (textArea != null)
			{
				// ValueArray must hold at least two strings. The first and second are passed to
				// EncloseText in that order, and controls other than StyledTextArea are ignored.
				textArea.EncloseText(change.ValueArray[0], change.ValueArray[1]);
			}
		}

		private static void UpdateScrollToEnd(FrameworkElement control)
		{
			TextArea textArea = control as TextArea;
			if (textArea != null)
			{
				// Applies only to a TextArea; other controls ignore SCROLL_TO_END.
				textArea.ScrollToLastLine();
			}
		}

		private void UpdateMenu(NWidgetChange change, FrameworkElement control)
		{
			BridgeCommand command = new GetContextMenuCommand(mainWindow, change.PathTag, null, change.ViewTag);
			// Blocks on RunAndWait until the context menu command answers. With no menu in the
			// answer, the control's context menu is left as it is.
			CommandAnswer answer = mainWindow.CommandManager.RunAndWait(command);
			if (answer.Menu != null)
			{
				bool menuOpened = WidgetUtil.GetContextMenu(mainWindow, control.ContextMenu, answer.Menu, change.ViewTag);
			    // The menu opens only when GetContextMenu reports it was built, and a false result
			    // sets IsOpen to false.
			    control.ContextMenu.IsOpen = menuOpened;
			}
		}

		private void UpdateIcon(FrameworkElement control, string value, NIcon newIcon)
		{
			// Normalises the two inputs. A supplied NIcon wins and its Name becomes the value;
			// otherwise an NIcon is built from the value, so both are set for the branches below.
			if (newIcon != null)
			{
				value = newIcon.Name;
			}
			else
			{
				newIcon = new NIcon { Name = value};
			}

			if (control is ToolBarButton)
			{
				((ToolBarButton) control).Icon = WidgetUtil.GetImageSource(newIcon);
			}
			else if (control is Label)
			{
				Label label = (Label) control;
				// A Label reuses an existing Image content or creates one. When the image loads,
				// the Image takes its pixel size; when it does not, the Source is set to null and
				// the previous size stays.
				BitmapImage image = WidgetUtil.GetImageSource(value, -1);
				Image iconStaticLabel;
                if (label.Content is Image)
                {
                    iconStaticLabel = (Image) label.Content;
                }
                else
                {
                    iconStaticLabel = new Image();
                    label.Content = iconStaticLabel;
                }
				if (image != null)
				{
					iconStaticLabel.Width = image.PixelWidth;
					iconStaticLabel.Height = image.PixelHeight;
				}
				iconStaticLabel.Source = image;
			}
			else if (control is Button && !(control is ToggleButton))
			{
				Button normButton = (Button) control;
				// Buttons flagged BigButton in their WidgetPath get the large image through the
				// attached IconProperty. Other buttons have their content replaced by a disablable
				// image. Toggle buttons follow the same rule below.
				if (((WidgetPath) normButton.Tag).BigButton)
				{
					normButton.SetValue(AttachedProperties.IconProperty, WidgetUtil.GetLargeImageSource(value));
				}
				else
				{
					normButton.Content = WidgetUtil.GetDisablableImage(value);
				}
			}
			else if (control is ToggleButton && !(control is RibbonToggleButton)) // RibbonToggleButton is also a ToggleButton
			{
				ToggleButton normButton = (ToggleButton) control;
				if (((WidgetPath) normButton.Tag).BigButton)
				{
					normButton.SetValue(AttachedProperties.IconProperty, WidgetUtil.GetLargeImageSource(value));
				}
				else
				{
					normButton.Content = WidgetUtil.GetDisablableImage(value);
				}
			}
			else
			{
				// Everything not matched above, including RibbonToggleButton, is handed to the
				// main view as a ribbon icon.
				mainWindow.MainView.UpdateRibbonIcon(control, value);
			}
		}

		private void UpdateForeground(NWidgetChange change, FrameworkElement control)
		{
			if (NWidgetChange.WidgetType.DISPLAYTABLE.Equals(change.GetWidgetType()))
			{
				Table table = (Table) control;
				TableModel tableModel = (TableModel) table.DataContext;
				// For a display table the colour goes to a single cell: ValueIntArray[0] picks the
				// row and ValueIntArray[1] the cell within that row's Data. Other widgets get the
				// brush on the whole control.
				tableModel.Rows.ElementAt(change.ValueIntArray[0]).Data.ElementAt(change.ValueIntArray[1]).Foreground =
						NWidgetToWpf.GetColorBrush(mainWindow, change.ValueColor);
			}
			else
			{
				Control c = control as Control;
				if (c != null)
				{
					c.Foreground = NWidgetToWpf.GetColorBrush(mainWindow, change.ValueColor);
				}
				else if (control is TextBlock)
				{
					TextBlock text = (TextBlock) control;
					text.Foreground = NWidgetToWpf.GetColorBrush(mainWindow, change.ValueColor);
				}
			}
		}

		private void UpdateBackground(NWidgetChange change, FrameworkElement control)
		{
			// Tries Control, then TextBlock, then Panel, since these are separate WPF types that
			// each define their own Background. Any other element is ignored.
			Control c = control as Control;
			if (c != null)
			{
				c.Background = NWidgetToWpf.GetColorBrush(mainWindow, change.ValueColor);
			}
			else if (control is TextBlock)
			{
				TextBlock text = (TextBlock) control;
				text.Background = NWidgetToWpf.GetColorBrush(mainWindow, change.ValueColor);
			}
			else if (control is Panel)
			{
			    Panel panel = (Panel) control;
			    panel.Background = NWidgetToWpf.GetColorBrush(mainWindow, change.ValueColor);
			}
		}

		private void UpdateListItems(NWidgetChange change, FrameworkElement control)
		{
			// Only COMBOBOX and LISTBOX widgets are handled. A LISTBOX delta either replaces every
			// item, when AllItems is set, or applies index-based removals and insertions.
			switch (change.GetWidgetType())
			{
				case NWidgetChange.WidgetType.COMBOBOX:
				{
					ComboBox cb = control as ComboBox;
					if (cb != null)
					{
						NWidgetToWpf.setComboItems(cb, change.ValueArray, change.DescriptionArray);
					}
					break;
				}
				case NWidgetChange.WidgetType.LISTBOX:
				{
					ListBox listBox = control as ListBox;
					if (listBox != null)
					{
						NListBoxDelta listBoxChange = change.ListBoxChange;
						if (listBoxChange.AllItems)
						{
							NWidgetToWpf.setListItems(listBox, listBoxChange.AddedValues, listBoxChange.AddedDescrs);
						}
						else
						{
							// We need to traverse the removed and added indices backwards for things to remain stable
							for (int j = listBoxChange.Removed.Length - 1; j >= 0; --j)
							{
								listBox.Items.RemoveAt(listBoxChange.Removed[j]);
							}
							// For example, Removed [1, 3] removes index 3 before index 1, so the
							// earlier removal does not shift the later index. Added [0, 2] then
							// inserts at 0 and then at 2, so each index is a position in the list
							// as it stands after the earlier inserts.
							for (int j = 0; j < listBoxChange.Added.Length; ++j)
							{
								ListBoxItem item = new ListBoxItem();
								item.Name = WidgetUtil.GetListItemName(listBoxChange.AddedValues[j], listBox);
								item.Tag = listBoxChange.AddedValues[j];
								item.Content = listBoxChange.AddedDescrs[j];
								listBox.Items.Insert(listBoxChange.Added[j], item);
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Interprets VALUE per widget type. Toggle, check border and section widgets read the
		/// exact string "True"; sliders and list boxes read integers; tables read a matrix; card
		/// panels and tabbed panes read a tag.
		/// </summary>
		private static void UpdateValue(NWidgetChange change, FrameworkElement control, string value)
		{
			switch (change.GetWidgetType())
			{
				case NWidgetChange.WidgetType.COLOR:
				{
					ColorPicker c = control as ColorPicker;
					c.SelectedColor = NWidgetToWpf.GetColor(change.ValueColor);
					break;
				}
				case NWidgetChange.WidgetType.COMBOBOX:
				{
					ComboBox c = control as ComboBox;
					if (c != null)
					{
						// The value is mapped to a combo item name. When nothing matches and the
						// combo is editable, the text is shown as typed.
						c.SelectedValue = WidgetUtil.GetComboItemName(value, c);
						// If the combo item is new, and it is editable, set the text so that what we just added can be shown
						if (c.IsEditable && c.SelectedValue == null)
						{
							c.Text = value;
						}
					}
					break;
				}
				case NWidgetChange.WidgetType.CHECKBORDERPANEL:
				{
					CheckBorderPanel c = control as CheckBorderPanel;
					if (c != null)
					{
						c.IsCheckBoxChecked = value.Equals("True");
					}
					break;
				}
				case NWidgetChange.WidgetType.PAINTPANEL:
				{
					PaintPanel c = control as PaintPanel;
					// DescriptionArray[0] names the painter. ValueArray, when present, is
					// converted to ints and given only to a QualityHistogramPainter. Any painter
					// registered under that name triggers a repaint, and an unknown name does
					// nothing.
					String type = change.DescriptionArray[0];
					int[] distr = null;

					if (change.ValueArray != null)
					{
						distr = CsArrayUtil.toInt(change.ValueArray.ToArray());
					}

					if (c.HasPainter(type))
					{
						Painter painter = c.GetPainter(type);
						if (painter is QualityHistogramPainter)
						{
							((QualityHistogramPainter) painter).Distr = distr;
						}
						c.Repaint();
					}
					break;
				}
				case NWidgetChange.WidgetType.RADIO:
				case NWidgetChange.WidgetType.CHECKBOX:
				case NWidgetChange.WidgetType.TOGGLE_BUTTON:
				{
					ToggleButton t = control as ToggleButton;
					if (t != null)
					{
						t.IsChecked = value.Equals("True");
					}
					break;
				}
				case NWidgetChange.WidgetType.LABEL:
				{
					TextBlock label = control as TextBlock;
					if (label != null)
					{
						label.Text = value;
					}
					break;
				}
				case NWidgetChange.WidgetType.LISTBOX:
				{
					ListBox listBox = control as ListBox;
					if (listBox != null)
					{
						// With ValueIntArray the selection is cleared and rebuilt from those item
						// indexes, for multi-selection. Without it, ValueInt becomes the single
						// selected index.
						if (change.ValueIntArray != null)
						{
							listBox.SelectedItems.Clear();
							foreach (int index in change.ValueIntArray)
							{
								listBox.SelectedItems.Add(listBox.Items[index]);
							}
						}
						else
						{
							listBox.SelectedIndex = change.ValueInt;
						}
					}
					break;
				}
				case NWidgetChange.WidgetType.SECTION:
				{
					Section s = control as Section;
					if (s != null)
					{
						s.SectionExpander.IsExpanded = value.Equals("True");
					}
					break;
				}
				case NWidgetChange.WidgetType.SLIDER:
				{
					Slider slider = control as Slider;
					if (slider != null)
					{
						slider.Value = change.ValueInt;
					}
					// Both casts run because a SLIDER change may target either a Slider or a
					// ProgressBar, and at most one matches.
					ProgressBar bar = control as ProgressBar;
					if (bar != null)
					{
						bar.Value = change.ValueInt;
					}
					break;
				}
				case NWidgetChange.WidgetType.CODEAREA:
				{
					ICodeArea codeArea = control as ICodeArea;
					if (codeArea != null)
					{
						codeArea.SetContent(value);
					}
					break;
				}
				case NWidgetChange.WidgetType.TEXTAREA:
				{
					if (control is StyledTextArea)
					{
						TextModel textModel = control.DataContext as TextModel;
						if (textModel != null)
						{
							textModel.Text = value;
						}
					}
					else if (control is TextArea)
					{
						TextArea textArea = (TextArea) control;
						textArea.TextAreaBox.Text = value;
						textArea.PreviousValue = value;
					}

					break;
				}
				case NWidgetChange.WidgetType.TEXTFIELD:
				{
					TextBox textField = control as TextBox;
					if (textField != null)
					{
						// The raw value is always stored as the unformatted value. It is displayed
						// formatted only when precision is enabled, the parsed precision is zero
						// or more, there is no short value and the value parses as a double;
						// otherwise the raw text is shown. If the box has focus, OldValue is
						// refreshed to the new text.
						textField.SetValue(AttachedProperties.UnformattedValueProperty, value);
						var shortValue = textField.GetValue(AttachedProperties.ShortValueProperty) as String;
						int precisionFormat = (int) textField.GetValue(AttachedProperties.PrecisionFormatProperty);
						precisionFormat = ParseUtil.parsePrecisionFormat(precisionFormat);
						if (((Boolean) textField.GetValue(AttachedProperties.PrecisionEnabledProperty)) &&
						    precisionFormat >= 0 && shortValue == null)
						{
							string displayValue = value;
							double converted;
							if (Double.TryParse(value, out converted))
							{
								displayValue = ParseUtil.formatInputString(value, converted, precisionFormat);
							}
							textField.Text = displayValue;
						}
						else
						{
							textField.Text = value;
						}
						if (textField.IsFocused)
						{
							textField.SetValue(AttachedProperties.OldValueProperty, textField.Text);
						}
					}
					break;
				}
				case NWidgetChange.WidgetType.CARDPANEL:
				{
					Panel p = (Panel) control;
					foreach (FrameworkElement element in p.Children)
					{
						FrameworkElement c = element;
						if (c != null)
						{
							// The card whose CardTag equals the value becomes visible. The others
							// are Collapsed when CardPackToVisible is set, so they take no space,
							// and Hidden otherwise, so they keep their space. A value matching no
							// card hides them all.
							if (change.GetValue() == ((WidgetPath) c.Tag).CardTag)
							{
								c.Visibility = Visibility.Visible;
							}
							else if (((WidgetPath) c.Tag).CardPackToVisible)
							{
								c.Visibility = Visibility.Collapsed;
							}
							else
							{
								c.Visibility = Visibility.Hidden;
							}
						}
					}
					break;
				}
				case NWidgetChange.WidgetType.TABBEDPANE:
				{
					TabPane t = (TabPane) control;
					// A VALUE change on a tabbed pane removes the tab whose PathTag equals the
					// value. If several match, the last one is removed; if none does, nothing
					// changes.
					int deleteIndx = -1;
					for (int j = 0; j < t.Items.Count; j++)
					{
						if (((WidgetPath) ((TabItem) t.Items[j]).Tag).PathTag == value)
						{
							deleteIndx = j;
						}
					}
					if (deleteIndx >= 0)
					{
						// XT-3398
						t.Items.RemoveAt(deleteIndx);
					}
					break;
				}
				case NWidgetChange.WidgetType.DISPLAYTABLE:
				{
					Table table = (Table) control;
					TableModel tableModel = (TableModel) table.DataContext;
					// Selection is saved as row indexes before the content is replaced and
					// restored for those still in range. For example, rows 2 and 8 selected and a
					// new content of 5 rows reselects only row 2; single selection is restored
					// only for one saved index.
					var selectedRows = new List<int>();
					if (table.TableGrid.SelectionMode == DataGridSelectionMode.Extended)
					{
						foreach (TableRowModel selectedRow in table.TableGrid.SelectedItems)
						{
							int idx = tableModel.Rows.IndexOf(selectedRow);
							if (idx >= 0)
							{
								selectedRows.Add(idx);
							}
						}
					}
					else if (table.TableGrid.SelectedItem != null)
					{
						int idx = tableModel.Rows.IndexOf((TableRowModel) table.TableGrid.SelectedItem);
						if (idx >= 0)
						{
							selectedRows.Add(idx);
						}
					}
					tableModel.SetTableContent(change.ValueMatrix);
					if (table.TableGrid.SelectionMode == DataGridSelectionMode.Extended)
					{
						foreach (int idx in selectedRows)
						{
							if (idx < tableModel.Rows.Count)
							{
								table.TableGrid.SelectedItems.Add(tableModel.Rows[idx]);
							}
						}
					}
					else if (selectedRows.Count == 1 && selectedRows[0] < tableModel.Rows.Count)
					{
						table.TableGrid.SelectedItem = tableModel.Rows[selectedRows[0]];
					}

					// XT-107762 no horizontal scrollbar in Table widget after expanding Filter Expression branches
					// Remove when we move to framework 4.6 (or above)
					// Set any auto-width's to 0 in preparation of remeasurement
					foreach (DataGridColumn gc in table.TableGrid.Columns)
					{
						if (gc.Width == DataGridLength.Auto)
						{
							gc.Width = 0;
						}
					}
					// The forcing of a layout update has the effect of refreshing the crazy internal cache of that the data grid used
					// for determining it's extent.
					table.TableGrid.UpdateLayout();

					// Re-set them to auto, which will cause the column to remeasure
					foreach (DataGridColumn gc in table.TableGrid.Columns)
					{
						// Only columns at width 0 are set back to Auto. That covers the ones
						// zeroed above and any column that was already 0.
						if (gc.Width == 0)
						{
							gc.Width = DataGridLength.Auto;
						}
					}
					// Do it again for luck, it really wants the layout refreshed before it is remeasured
					table.TableGrid.UpdateLayout();
					break;
				}
			}
		}

		private static void AddRow(NWidgetChange change, FrameworkElement control)
		{
			Table table = (Table) control;
			TableModel tableModel = (TableModel) table.DataContext;
			// A ValueInt inside the current row range overwrites that row through SetRow.
			// Otherwise a new row is appended, whatever the exact index. For example, with 3 rows
			// ValueInt 1 overwrites row 1, while 3 or 7 both append.
			if (change.ValueInt < tableModel.Rows.Count())
			{
				SetRow(change, control);
				return;
			}
			table.TableGrid.IsMute = true;
            try
            {
                TableRowModel row = new TableRowModel();
                foreach (string x in change.ValueArray)
                {
                    row.Data.Add(new TableCellTextModel(tableModel, x, false));
                }
                tableModel.Rows.Add(row);

                ItemCollection itemCollection = table.TableGrid.Items;
                if (itemCollection.Count > 0)
                {
                    // After appending, the grid scrolls to its last item so the new row is
                    // visible.
                    table.TableGrid.ScrollIntoView(itemCollection[itemCollection.Count - 1]);
                }
            }
            finally
            {
                table.TableGrid.IsMute = false;
            }
        }

		private static void SetRow(NWidgetChange change, FrameworkElement control)
		{
			Table table = (Table) control;
			TableModel tableModel = (TableModel) table.DataContext;
            table.TableGrid.IsMute = true;
			try
			{
				TableRowModel row = tableModel.Rows[change.ValueInt];
				// Overwrites the first ValueArray.Count cells of the row at ValueInt. Each of
				// those cells must be a TableCellTextModel, and the row must have at least that
				// many cells.
				for (int x = 0; x < change.ValueArray.Count; x++)
				{
					TableCellTextModel cell = row.Data[x] as TableCellTextModel;
					cell.Data = change.ValueArray[x];
				}
			}
			finally
			{
			    table.TableGrid.IsMute = false;
			}
		}

		private static void RemoveRow(NWidgetChange change, FrameworkElement control)
		{
			Table table = (Table) control;
			TableModel tableModel = (TableModel) table.DataContext;
            table.TableGrid.IsMute = true;
            try
            {
                // ValueInt must be a valid row index.
                tableModel.Rows.RemoveAt(change.ValueInt);
            }
            finally
            {
                table.TableGrid.IsMute = false;
            }
        }

		private void AddColumns(NWidgetChange change, FrameworkElement control)
		{
			Table table = (Table) control;
			TableModel tableModel = (TableModel) table.DataContext;

			NWidgetToWpf NWidgetToWpf = new NWidgetToWpf(mainWindow, null, change.ViewContainer, change.ViewTag, false);
		    table.TableGrid.IsMute = true;
		    try
		    {
		        List<string> names = change.ValueArray;
                // When ValueInt equals the current column count, the names are appended as new
                // display table columns. Otherwise the columns starting at ValueInt are checked
                // against the names in order, and any mismatch throws.
                if (change.ValueInt == table.TableGrid.Columns.Count)
                {
                    // This case is for when we're compatible with what the server has
                    // We just add what is not already there in the right order
                    NWidgetToWpf.AddDisplayTableColumns(change.ValueArray, null, table, table.TableGrid, tableModel);
                }
                else
                {
                    // We need to make sure things are in the right order as we proceed,
                    // so "missing" ones are created in order.
                    ObservableCollection<DataGridColumn> columns = table.TableGrid.Columns;
                    // For example, with 5 columns, ValueInt 3 and names [a, b], the headers of
                    // columns 3 and 4 must equal a and b.
                    for (int newColIndex = 0; newColIndex < names.Count(); newColIndex++)
                    {
                        // The column we just created should be at the current position in the columns
                        // after we filter out the dups.
                        if (!columns[newColIndex + change.ValueInt].Header.Equals(names[newColIndex]))
                        {
                            throw new Exception("Error in table column transfer");
                        }
                    }
                }
            }
            finally
            {
                table.TableGrid.IsMute = false;
            }
        }

		/// <summary>
		/// Handles VALUE and CARD changes on card panels in views that are not killed. A VALUE for
		/// a card not yet in the panel fetches it synchronously; a CARD change adds the supplied
		/// card directly. In both cases changes already covered by the new card are dropped from
		/// the list.
		/// </summary>
		private void AddCards(List<NWidgetChange> list)
		{
			List<NWidgetChange> removeList = new List<NWidgetChange>();

			foreach (NWidgetChange change in list)
			{
				if (change.GetChangeType() == NWidgetChange.ChangeType.VALUE ||
						change.GetChangeType() == NWidgetChange.ChangeType.CARD)
				{
					if (NWidgetChange.WidgetType.CARDPANEL.Equals(change.GetWidgetType()))
					{
						if (!mainWindow.IsViewKilled(change.ViewContainer))
						{
							FrameworkElement control = mainWindow.ViewManager.GetLogicalControl(
									change.PathTag, change.ViewContainer);
							if (control != null)
							{
								Panel cardPanel = (Panel) control;
								if (change.GetChangeType() == NWidgetChange.ChangeType.VALUE)
								{
									// Flag to check if the card that is about to switch to visible has already been added or not. 
									// Every time we switch the current card, we check if its widgets are in our panel.
									bool cardAlreadyAdded = false;
									foreach (FrameworkElement element in cardPanel.Children)
									{
										FrameworkElement c = element;
										if (c != null && change.GetValue() != null &&
												change.GetValue().Equals(((WidgetPath) c.Tag).CardTag))
										{
											cardAlreadyAdded = true;
										}
									}
									// The card is fetched only when none of the panel's children
									// carries the tag and the value is non-empty and not
									// NOCARDSELECTED.
									if (!cardAlreadyAdded && change.GetValue() != null && change.GetValue().Length > 0 && change.GetValue() != WidgetUtil.NOCARDSELECTED)
									{
										mainWindow.CommandManager.RunAndWait(new GetWidgetCommand(mainWindow, change.PathTag, change.ViewTag));
										fillRemoveListAfterAddingCard(list, removeList, cardPanel, change.GetValue());
									}
								}
								else
								{
								    mainWindow.ViewManager.AddWidget(change.AddedCard);
								    fillRemoveListAfterAddingCard(list, removeList, cardPanel, change.GetValue());
								}
							}
						}
					}
				}
			}

            // remove all the widgets after adding them
			foreach (NWidgetChange change in removeList)
			{
				// Removal happens after the loop because removing from list while the foreach
				// enumerates it would throw.
				list.Remove(change);
			}
		}

		/// <summary>
		/// Finds the first child of the card panel whose WidgetPath CardTag equals the tag. Then it
		/// marks each change in the list whose widget name resolves to a node inside that card,
		/// each change once. If no such child exists, nothing is marked.
		/// </summary>
		private void fillRemoveListAfterAddingCard(List<NWidgetChange> list, List<NWidgetChange> removeList, Panel cardPanel, string cardTag)
		{
			FrameworkElement card = null;
			foreach (UIElement element in cardPanel.Children)
			{
				FrameworkElement candidate = element as FrameworkElement;
				if (candidate != null && candidate.Tag is WidgetPath && ((WidgetPath) candidate.Tag).CardTag == cardTag)
				{
					card = candidate;
					break;
				}
			}

			if (card != null)
			{
				// Changes for widgets that were just created with the card are already applied
				foreach (NWidgetChange change in list)
				{
					if (change.PathTag != null &&
							WidgetUtil.FindLogicalNode(card, WidgetUtil.GetWidgetName(change.PathTag)) != null &&
							!removeList.Contains(change))
					{
						removeList.Add(change);
					}
				}
			}
		}

		/// <summary>
		/// Public and not called from UpdateWidgets. For VALUE changes of the CARDREMOVED or
		/// CARDDISPOSED widget types, it removes the first card panel child whose CardTag equals
		/// the value.
		/// </summary>
		public void RemoveCards(List<NWidgetChange> list)
		{
			foreach (NWidgetChange change in list)
			{
				if (change.GetChangeType() == NWidgetChange.ChangeType.VALUE)
				{
					if (NWidgetChange.WidgetType.CARDREMOVED.Equals(change.GetWidgetType()) || NWidgetChange.WidgetType.CARDDISPOSED.Equals(change.GetWidgetType()))
					{
						FrameworkElement control = mainWindow.ViewManager.GetLogicalControl(change.PathTag, change.ViewContainer);
						if (control != null)
						{
							Panel cardPanel = (Panel)control;
							foreach (FrameworkElement element in cardPanel.Children)
							{
								FrameworkElement c = element;
								if (c != null && change.GetValue() != null && change.GetValue().Equals(((WidgetPath)c.Tag).CardTag))
								{
									// The break is required: removing from Children while the
									// foreach is still enumerating it would throw.
									cardPanel.Children.Remove(c);
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each VISIBLE change on a SECTION whose control does not exist yet, the section is
		/// fetched synchronously. Changes for widgets of that section are then filtered out of the
		/// copy that is returned.
		/// </summary>
		private List<NWidgetChange> GetNewSections(List<NWidgetChange> list)
		{
			IEnumerable<NWidgetChange> processedChanges = new List<NWidgetChange>(list);
			foreach (NWidgetChange change in list)
			{
				if (change.GetChangeType() == NWidgetChange.ChangeType.VISIBLE && NWidgetChange.WidgetType.SECTION.Equals(change.GetWidgetType()))
				{
					if (mainWindow.ViewManager.GetLogicalControl(change.PathTag, change.ViewContainer) == null)
					{
						mainWindow.CommandManager.RunAndWait(new GetSectionCommand(mainWindow, change.PathTag,
								change.ViewTag));

						// The prefix is FormPathTag, two underscores, and the PathTag without its
						// trailing "section". For example, FormPathTag "form1" and PathTag
						// "mysection" give "form1__my". Changes in the same container with a
						// PathTag starting with that prefix are dropped; those with a null PathTag
						// are kept.
						string ptag = change.FormPathTag + "__" +
							change.PathTag.Substring(0, change.PathTag.Length - "section".Length);
						processedChanges = processedChanges.Where(c => c.ViewContainer != change.ViewContainer ||
						   c.PathTag == null || !c.PathTag.StartsWith(ptag));
					}
				}
			}
			// The Where filters are chained lazily and run only here, when the final list is
			// built.
			return new List<NWidgetChange>(processedChanges);
		}

        private void UpdateForms(List<NWidgetChange> list)
        {
            foreach (NWidgetChange change in list)
            {
                if (NWidgetChange.WidgetType.FORM.Equals(change.GetWidgetType()))
                {
                    FrameworkElement view = mainWindow.ViewManager.GetLogicalControl(change.ViewTag, change.ViewContainer);
                    if (view != null)
                    {
                        // Only CYCLE_TO_PREVIOUS and CYCLE_TO_NEXT on FORM widgets act. The form's
                        // sections are the children of the logical node named "wpf_form_panel"
                        // inside the view.
                        StackPanel formStack =
                            (StackPanel) LogicalTreeHelper.FindLogicalNode(view,  "wpf_form_panel");

                        if (NWidgetChange.ChangeType.CYCLE_TO_PREVIOUS.Equals(change.GetChangeType()))
                        {
                            CycleSection(formStack, true);
                        }
                        else if (NWidgetChange.ChangeType.CYCLE_TO_NEXT.Equals(change.GetChangeType()))
                        {
                            CycleSection(formStack, false);
                        }
                    }
                }
            }
        }

		private void CycleSection(StackPanel stackPanel, bool down)
		{
			// The section containing the keyboard focus is found among the stack's children. If
			// focus lies in none of them, index stays 0 and the first child gets focus.
			FrameworkElement current = (FrameworkElement) Keyboard.FocusedElement;
			int offset = down ? 1 : -1;
			int index = 0;

			for (int i = 0; i < stackPanel.Children.Count; i++)
			{
				FrameworkElement section = (FrameworkElement)stackPanel.Children[i];
				if (WidgetUtil.IsVisualChildOf(current, section))
				{
					if (offset > 0)
					{
						// A true flag steps forward and wraps past the end. For example, with 4
						// children and focus in child 3, index becomes 0. CYCLE_TO_PREVIOUS passes
						// true here.
						index = (i + offset) % stackPanel.Children.Count;
						break;
					}
					else
					{
						// Stepping back from child 0 wraps to the last child; for example, with 4
						// children the index becomes 3.
						if (i + offset >= 0)
						{
							index = (i + offset);
							break;
						}
						else
						{
							index = (stackPanel.Children.Count - 1);
							break;
						}
					}
				}
			}
			mainWindow.SetFocus((FrameworkElement)stackPanel.Children[index]);
		}
	}
}
