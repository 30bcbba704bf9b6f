/*
 * Holds one IExceptionDataWriter and, on Execute, hands it the caller's stream; the writer alone
 * decides the content. The constructor rejects a null writer, so Execute never has to check.
 */
using System;
using System.IO;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class ExceptionDataFormatter
    {
        private readonly IExceptionDataWriter _ExceptionDataWriter;

        public ExceptionDataFormatter(IExceptionDataWriter exceptionDataWriter)
        {
            if (exceptionDataWriter == null)
            {
                throw new ArgumentNullException("exceptionDataWriter");
            }
            this._ExceptionDataWriter = exceptionDataWriter;
        }

        public void Execute( StreamWriter streamWriter)
        {
            this._ExceptionDataWriter.Write(streamWriter);
        }
    }
}
