/*
 * MEF contract for the high-level operations the bridge calls. These open, save and close files or
 * the program, set constraint parameter expressions, and read units, file name and geometry. They
 * also manage which parameters are selected for transfer. Operations that change the drawing
 * return an IOperationReturn, and GetOperationResult also returns one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(ITransactionManager))]
    public interface ITransactionManager
    {
        IDataBag DataBag { get; }

        IOperationReturn GetOperationResult();
        IOperationReturn CloseFile();
        IOperationReturn OpenFile(string model);
        IOperationReturn CloseProgram();
        IOperationReturn SaveFile(string fileName);
        /// <summary>
        /// Batch form of SetConstraintParameterExpression that takes names and values as two
        /// arrays.
        /// </summary>
        IOperationReturn SetConstraintParameterExpressions(string[] names, string[] values);
        IOperationReturn SetConstraintParameterExpression(string name, string expression);
        string GetAngularUnit();
        string GetLengthUnit();
        string GetFileName();
        void CreateParameterSelection(IEnumerable<IParameterEntity> parameters);
        IEnumerable<IParameterEntity> GetSelectedParameters(string[] parameterNames);
        void SaveSelectionToExternalModel(bool save);
        IEnumerable<IParameterEntity> GetConstraintParameters();
        void SetDefaultParameterSelection();
        IEnumerable<IParameterEntity> UpdateParameterSelection(IEnumerable<IParameterEntity> parameters);
        IEnumerable<string> GetGeometry(string fileName);
    }
}
