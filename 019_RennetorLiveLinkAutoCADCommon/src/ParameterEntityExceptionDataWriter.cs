/*
 * Writes a plain-text block describing one parameter entity into a caller-supplied stream, as an
 * IExceptionDataWriter. The constructor only captures the entity. Write reads its properties at
 * call time and emits one line per property between two asterisk banners. Text properties fall
 * back to fixed messages when null or empty, and flags map to one of two sentences, so the block
 * has the same line count however much data is recorded.
 */
using System;
using System.IO;

using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class ParameterEntityExceptionDataWriter : IExceptionDataWriter
    {
        /// <summary>
        /// Read only when Write runs, so the output shows the entity's state at that moment rather
        /// than at construction.
        /// </summary>
        private readonly IParameterEntity _ParameterEntity;
        public ParameterEntityExceptionDataWriter (IParameterEntity parameterEntity){
            // Rejecting null here means Write never has to guard the field before dereferencing
            // it.
            if (parameterEntity == null){
                throw new ArgumentNullException("parameterEntity");
            }
            _ParameterEntity = parameterEntity;
        }
        
        /// <summary>
        /// The caller owns streamWriter: Write neither flushes nor closes it, so buffered text
        /// reaches the stream only when the caller flushes or disposes the writer.
        /// </summary>
        public void Write (StreamWriter streamWriter)
        {
            streamWriter.WriteLine("************************** Constraint Parameter data *********************************************************");
            
            // Every text property follows this pattern; for example an empty Name gives "Parameter
            // name not recorded" rather than "Parameter name: " with nothing after it.
            string dataEntry = !string.IsNullOrEmpty(_ParameterEntity.Name) ? string.Format("Parameter name: {0}", _ParameterEntity.Name) : "Parameter name not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.AutocadExpression) ? string.Format("AutoCAD Parameter expression: {0}", _ParameterEntity.AutocadExpression) : "Parameter expression not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.RennetorExpression) ? string.Format("RENNETOR Parameter expression: {0}", _ParameterEntity.RennetorExpression) : "Parameter expression not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.RennetorUnit) ? string.Format("Parameter units: {0}",_ParameterEntity.RennetorUnit): "RENNETOR unit not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.AutocadUnit) ? string.Format("AutoCAD units: {0}",_ParameterEntity.AutocadUnit) : "AutoCAD unit not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.RoundedExpression) ? string.Format("Rounded expression: {0}", _ParameterEntity.RoundedExpression) : "Rounded expression not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.RennetorName) ? string.Format("Parameter RENNETOR name: {0}", _ParameterEntity.RennetorName) : "RENNETOR name not recorded";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = !string.IsNullOrEmpty(_ParameterEntity.ParameterType) ? string.Format("Parameter Type: {0}", _ParameterEntity.ParameterType) : "Parameter type not recorded";
            streamWriter.WriteLine(dataEntry);
            
            // No cast is needed here, so IParameterEntity extends IDrawingEntity; this view
            // reaches the handle, object id, extension dictionary and synchronization members.
            IDrawingEntity drawingEntity = _ParameterEntity;
            
            // Handle and ObjectId have no fallback text; whatever their ToString returns is
            // written.
            dataEntry = string.Format("AutoCAD handle id: {0}", drawingEntity.Handle.ToString());
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = string.Format("AutoCAD object id: {0}", drawingEntity.ObjectId.ToString());
            streamWriter.WriteLine(dataEntry);
            
            // Each flag picks one of two fixed sentences, so a line is written whether the flag is
            // true or false.
            dataEntry = _ParameterEntity.IsSelectableForTransfer ? "Parameter can be selected for transfer to RENNETOR" : "Parameter not available for selection to RENNETOR";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = _ParameterEntity.IsSelectedForTransfer ? "Parameter selected for transfer to RENNETOR" : "Parameter not selected for transfer";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = _ParameterEntity.IsUserParameter ? "User parameter" : "Model parameter";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = drawingEntity.HasExtensionDictionary ? "Parameter has extension dictionary attached" : "No extension dictionary attached";
            streamWriter.WriteLine(dataEntry);
            
            dataEntry = drawingEntity.HasSynchronizationTag ? "Parameter has synchronization tag" : "No synchronization tag";
            streamWriter.WriteLine(dataEntry);
            
            // Unlike the other text fields, a missing synchronization version is reported as "not
            // specified" rather than "not recorded".
            dataEntry = !string.IsNullOrEmpty(drawingEntity.SynchronizationVersion) ? string.Format("Synchronization version: {0}", drawingEntity.SynchronizationVersion) : "Synchronization version not specified";
            streamWriter.WriteLine(dataEntry);

            // The closing banner lets a reader see where this entity's block ends when several
            // writers share one stream.
            streamWriter.WriteLine("*******************************************************************************");
        }
    }
}
