/*
 * Supplies the view picker: it groups 3D views and level views under two localized category nodes
 * for a tree and keeps the view the user picked. AddViews copies the captions at the moment it is
 * called, so it must run after Localize for the node names to be localized. SelectView writes
 * SelectedView whenever the tree selection changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace RENNETOR.LiveLink.Revit.WPF
{
    using RENNETOR.LiveLink.Revit.Interfaces;
    using System.Linq;
    using System;

    public class SelectViewModel : WPF.ViewModels.ViewModelBase, INotifyPropertyChanged
    {
        string threeDimNodeText = "3D Views";
        string viewsLabel = "Views";
        string levelsNodeText = "Levels";

        /// <summary>
        /// Typed ViewInfo, so a category node can never be stored here.
        /// </summary>
        ViewInfo selectedView;
        ObservableCollection<ViewCategoryInfo> viewCategoryInfos;

        public void Localize(ILocalization localization)
        {
            CancelButtonText = localization.Localize(CancelButtonText);
            OkButtonText = localization.Localize(OkButtonText);
            HelpButtonText = localization.Localize(HelpButtonText);

            viewsLabel = localization.Localize("Views[revit]");
            threeDimNodeText = localization.Localize("3D_Views[revit]");
            levelsNodeText = localization.Localize("Levels[revit]");
        }

        public string ViewsLabel
        {
            get { return viewsLabel + ":"; }
        }

        public string LevelsNodeText
        {
            get { return levelsNodeText; }
        }

        public string ThreeDimNodeText
        {
            get { return threeDimNodeText; }
        }

        public ObservableCollection<ViewCategoryInfo> ViewCategoryInfos
        {
            get { return viewCategoryInfos; }
            set
            {
                viewCategoryInfos = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((SelectViewModel svm) => svm.ViewCategoryInfos));
            }
        }

        /// <summary>
        /// The setter stores the value without raising PropertyChanged.
        /// </summary>
        public ViewInfo SelectedView
        {
            get { return selectedView; }
            set
            {
                selectedView = value;
            }
        }

        /// <summary>
        /// Each tuple is read as Item1 = unique id and Item2 = display name; for example ("a1",
        /// "Level 1") becomes a view named Level 1 with UniqueId a1. 3D views always come first,
        /// then levels, and both categories get ViewTypeId -1. An empty list still yields its
        /// category node, but both lists must be non-null, because Select throws on null.
        /// </summary>
        public void AddViews(List<Tuple<string, string>> threeDimensionalViews,
            List<Tuple<string, string>> levelViews)
        {
            var tmpViews = new ObservableCollection<ViewCategoryInfo>();

            tmpViews.Add(new ViewCategoryInfo()
            {
                Name = ThreeDimNodeText,
                ViewTypeId = -1,
                ViewInfos =
                    threeDimensionalViews.Select(tuple => new ViewInfo { Name = tuple.Item2, UniqueId = tuple.Item1 })
                        .ToList()
            });

            tmpViews.Add(new ViewCategoryInfo()
            {
                Name = LevelsNodeText,
                ViewTypeId = -1,
                ViewInfos =
                    levelViews.Select(tuple => new ViewInfo { Name = tuple.Item2, UniqueId = tuple.Item1 }).ToList()
            });

            // The collection is built first and assigned once, so bindings see a single change
            // with both nodes already present.
            ViewCategoryInfos = tmpViews;
        }

        public SelectViewModel()
        {
        }

        public new event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
