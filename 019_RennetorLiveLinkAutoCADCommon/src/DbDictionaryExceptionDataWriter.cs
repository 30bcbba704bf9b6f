/*
 * Writes a plain-text snapshot of one AutoCAD dictionary's identity, state flags and extended data
 * to a stream supplied by the caller, fulfilling the IExceptionDataWriter contract that
 * ExceptionDataFormatter drives. The dictionary is fixed at construction but read afresh on each
 * Write, so the text reflects its state at the moment of writing. The output has a fixed shape: a
 * header rule, two identity lines, the count, one line per flag, the birth version, any XData
 * entries and a closing rule.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class DbDictionaryExceptionDataWriter : IExceptionDataWriter
    {
        /// <summary>
        /// Never null after construction, because the constructor rejects null; Write therefore
        /// does not check it.
        /// </summary>
        private readonly DBDictionary _DbDictionary;

        public DbDictionaryExceptionDataWriter(DBDictionary dbDictionary)
        {
            if (dbDictionary == null)
            {
                throw new ArgumentNullException("dbDictionary");
            }
            this._DbDictionary = dbDictionary;
        }
        /// <summary>
        /// The caller owns the stream: it is neither flushed nor closed here, and nothing is
        /// written to it before the header rule.
        /// </summary>
        public void Write(StreamWriter streamWriter)
        {
            streamWriter.WriteLine("***************************** Extension dictionary information *****************************************************************");
            // Handle and object id each fall back to a "not recorded" line when their text form is
            // empty, so each identity always takes exactly one line.
            var stringToDisplay = !string.IsNullOrEmpty(this._DbDictionary.Handle.ToString()) ? String.Format("AutoCAD handle: {0}", this._DbDictionary.Handle) : "AutoCAD handle not recorded";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = !string.IsNullOrEmpty(this._DbDictionary.ObjectId.ToString()) ? String.Format("AutoCAD object id: {0}", this._DbDictionary.ObjectId) : "AutoCAD object id not recorded";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = String.Format("Count: {0}", this._DbDictionary.Count);
            streamWriter.WriteLine(stringToDisplay);
            // Each flag below prints one of two fixed phrases whatever its value, so every dump
            // has the same number of flag lines in the same order and dumps of different
            // dictionaries can be compared line by line.
            stringToDisplay = this._DbDictionary.HasFields ? "Has fields" : "Has not fields";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.HasSaveVersionOverride ? "Has save version override" : "Has not save version override";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsAProxy ? "Is a proxy" : "Is not a proxy";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsCancelling ? "Is cancelling" : "Is not cancelling";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsDisposed ? "Is disposed" : "Is not disposed";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsErased ? "Is erased" : "Is not erased";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsEraseStatusToggled ? "Erased status is toggled" : "Erased status not toggled";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsModified ? "Is modified" : "Is not modified";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsModifiedGraphics ? "Is modified graphics" : "Is not modified graphics";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsModifiedXData ? "Is modified XData" : "Is not modified XData";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsNewObject ? "Is new object" : "Is not new object";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsNotifyEnabled ? "Is notify enabled" : "Is not notify enabled";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsNotifying ? "Is notifying" : "Is not notifying";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsObjectIdsInFlux ? "Object id's in flux" : "Object id's not in flux";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsPersistent ? "Is persistent" : "Is not persistent";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsReadEnabled ? "Read enabled" : "Read not enabled";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsReallyClosing ? "Is really closing" : "Is not really closing";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsTransactionResident ? "Is transaction resident" : "is not transaction resident";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsUndoing ? "Is undoing" : "Is not undoing";
            streamWriter.WriteLine(stringToDisplay);
            stringToDisplay = this._DbDictionary.IsWriteEnabled ? "Write enabled" : "Not write enabled";
            streamWriter.WriteLine(stringToDisplay);
            // The birth version is written through its own text form, with no fallback line.
            streamWriter.WriteLine(String.Format("Object birth version: {0}", this._DbDictionary.ObjectBirthVersion));
            stringToDisplay = this._DbDictionary.TreatElementsAsHard ? "Set to treat elements as hard" : "Elements treated not hard";
            streamWriter.WriteLine(stringToDisplay);
            // Each XData entry is written with its value and its type code, which is the DXF group
            // code telling how the value is to be read.
            using (ResultBuffer ret = this._DbDictionary.XData)
            {
            if (ret != null)
            foreach (var result in ret)
            {
                // Entries whose value text is empty are skipped, so the number of XData lines can
                // be smaller than the number of entries.
                if (!string.IsNullOrEmpty(result.Value.ToString()))
                {
                    streamWriter.WriteLine(string.Format("XData item: {0} and Typecode: {1}", result.Value, result.TypeCode));
                }
            }
            }
            // The closing rule ends the block, so any text written after it to the same stream
            // stands apart.
            streamWriter.WriteLine("*******************************************************************************");
        }
    }
}
