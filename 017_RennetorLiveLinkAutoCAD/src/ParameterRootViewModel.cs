/*
 * Turns parameter entities into the view model behind the parameter grids. Each entity is
 * converted to a ConstraintParameter, copied into an observable collection, and exposed through
 * the default WPF collection view, grouped by ParameterType. It also sets the initial
 * append-to-file flag from existing synchronization tags and a dark-theme flag from the host
 * application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rennetor.LiveLink.AutoCAD.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using Rennetor.LiveLink.AutoCAD.Commands;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;

namespace Rennetor.LiveLink.AutoCAD
{
    public class ParameterRootViewModel
    {
        public ICommand SaveSelectionCommand { get; private set; }

        public bool IsDarkTheme { get; private set; }

        public Collection<ConstraintParameter> ConstraintParametersList { get; set; }
        public ObservableCollection<ConstraintParameter> ObservableParameters { get; set; }
        public ICollectionView Parameters { get; set; }
        public bool IsReadOnlyDocument{
            get { return Active.IsReadOnlyDocument; }
        }

        public bool AppendToDwgFile { get; set; }
        public ParameterRootViewModel(IEnumerable<IParameterEntity> parameters)
        {
            var converter = new ParameterConverter();
            var paramList = converter.ToConstraintParameterList(parameters);
            this.ConstraintParametersList = new Collection<ConstraintParameter>(paramList);
            var paramCollection = new ObservableCollection<ConstraintParameter>();
            this.ConstraintParametersList.ToList().ForEach(x => paramCollection.Add(x));

            this.ObservableParameters = paramCollection;
            // GetDefaultView returns the view shared by this collection, so the grouping added
            // here applies wherever the same collection is bound.
            this.Parameters = CollectionViewSource.GetDefaultView(paramCollection);

            this.Parameters.GroupDescriptions.Add(new PropertyGroupDescription("ParameterType"));

            this.AppendToDwgFile = parameters.Any(x => x.HasSynchronizationTag);

            IsDarkTheme = false;

            // When Major is 19 or lower, COLORTHEME is never read and the flag stays false; with
            // Major 20 and COLORTHEME 0 it becomes true, and any other value leaves it false.
            if (Application.Version.Major > 19)
                if ((short)Application.GetSystemVariable("COLORTHEME") == 0)
                    IsDarkTheme = true;
        }

        private ParameterRootViewModel()
        {
        }
    }

    
}
