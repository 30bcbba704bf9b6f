/*
 * MEF contract for operations that work directly on a drawing Database. These cover reading
 * associative networks, constraint parameters, dependent entities, units and geometry, and tagging
 * or untagging entities for synchronization. It also covers opening, saving and closing files, and
 * closing AutoCAD itself. GetConstraintParameters, GetMeasurementUnits and GetGeometry return
 * void; the read-only properties Parameters, LengthUnit, AngularUnit and Geometry expose matching
 * data. LastOperationUpdate sits beside LastOperation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(IDwgOperations))]
    public interface IDwgOperations
    {
        IEnumerable<AssocNetwork> GetAssociativeNetwork(Database database);
        void GetConstraintParameters(Database database);
        /// <summary>
        /// Takes already-read constraint parameters and returns the drawing entities tied to them.
        /// </summary>
        IEnumerable<IDrawingEntity> GetDependentDrawingEntities(Database database, IEnumerable<IParameterEntity> constraintParameters);
        /// <summary>
        /// Checks, tags and untags act on a single parameter entity in the given database.
        /// </summary>
        bool IsEntityTaggedForSynchronization(Database database, IParameterEntity entity);
        void TagEntityForSynchronization(Database database, IParameterEntity entity);
        void UnTagEntityForSynchronization(Database database, IParameterEntity entity);
        void GetMeasurementUnits(Database database);
        void SetConstraintParameterExpressions(Database database, IEnumerable<IParameterEntity> constraintParameters);
        void CloseDwg(Document document);
        void OpenFile(string model);
        void CloseAutoCad();
        void SaveDwgDatabase(string fileName);
        IOperationReturn LastOperation { get; }
        string LengthUnit { get; }
        string AngularUnit { get; }
        IEnumerable<string> Geometry { get; }
        IEnumerable<IParameterEntity> Parameters { get; }
        void GetGeometry(Database database, string fileName);
        event EventHandler LastOperationUpdate;
    }
}
