/*
 * Writes reflection metadata for an array of method parameters into a caller-supplied stream, as
 * an IExceptionDataWriter. The constructor stores the array, rejecting null. Write emits a banner,
 * then one line per ParameterInfo in array order, then a closing banner, so an empty array yields
 * only the two banners.
 */
using System;
using System.IO;
using System.Reflection;

using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common

{
    public class ParameterInfoExceptionDataWriter : IExceptionDataWriter
    {
        /// <summary>
        /// The array reference is kept, not copied, so changes made to its elements before Write
        /// runs appear in the output.
        /// </summary>
        private readonly ParameterInfo[] _ParameterInfo;
        public ParameterInfoExceptionDataWriter(ParameterInfo[] parameterInfo){
            if (parameterInfo == null){
                throw new ArgumentNullException("parameterInfo");
            }
            _ParameterInfo = parameterInfo;
        }
        
        public void Write (StreamWriter streamWriter)
        {
            streamWriter.WriteLine("**************************** Parameter Information ****************************");
            foreach (ParameterInfo info in _ParameterInfo) {
                // Each line combines the parameter's own details with the name, kind and declaring
                // type of the member that owns it; a null element in the array would throw when
                // info.Name is read.
                streamWriter.WriteLine(string.Format("Name: {0} Type: {1} Default value: {2} Position: {3} Attributes: {4} Member: {5} MemberType: {6} Declaring Type: {7}",
                                                     info.Name,
                                                     info.ParameterType,
                                                     info.DefaultValue,
                                                     info.Position,
                                                     info.Attributes,
                                                     info.Member.Name,
                                                     info.Member.MemberType,
                                                     info.Member.DeclaringType)
                                      );
            }
            streamWriter.WriteLine("*********************************************************************************");
        }
    }
}
