/*
 * Routes the feature, selection, type and create calls through APIEngine.RunMethod, with the
 * method name given as a string. A misspelled or renamed engine method therefore shows up only at
 * run time, not at compile time.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class CplImpl:PropFeatureImpl,Cpl
    {
	
		internal CplImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		/// <summary>
		/// The no-argument overload sends an empty array. The tag overload sends one STRING pair
		/// under the same name.
		/// </summary>
		public CplList feature()
		{
			return (CplList) APIEngine.RunMethod(this,"feature",new System.Object[]{});
			}
		public Cpl feature(System.String tag)
		{
			return (Cpl) APIEngine.RunMethod(this,"feature",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag});
			}
		public LocalSelection selection(System.String name)
		{
			return (LocalSelection) APIEngine.RunMethod(this,"selection",new System.Object[]{PrimitiveDataTypeSerializer.STRING,name});
			}
		public System.String type()
		{
			return (System.String) APIEngine.RunMethod(this,"type",new System.Object[]{});
			}
		public Cpl create(System.String tag,System.String oper)
		{
			return (Cpl) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper});
		}
    }
}
