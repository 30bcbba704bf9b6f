/*
 * Declares a COM interface, identified by a fixed GUID, for opening, saving and closing a model
 * and for quitting.
 */
using System;
using System.Runtime.InteropServices;
using Rennetor.LiveLink.AutoCAD.Common.RennetorBridge;

namespace Rennetor.LiveLink.AutoCAD 
{
    [Guid("021BCD73-9F87-4DBC-B565-B4994BD067BE")]
    public interface AcadComInterface {
        /// <summary>
        /// Dispatch IDs 1 to 4 give each method its late-bound identity; every method also reports
        /// a status through an out int.
        /// </summary>
        [DispId(1)]
        long OpenModel(string modelname, out int status);

        [DispId(2)]
        long SaveModel(string filename, out int status);

        [DispId(3)]
        long Close(out int status);

        [DispId(4)]
        long Quit(out int status);
    }
}
