/*
 * Creates dataset features from a tag and an oper string, and moves a tagged entry to an integer
 * position. Both calls go through APIEngine.RunMethod, and move returns nothing.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class DatasetFeatureListImpl:PropFeatureListImpl,DatasetFeatureList
    {
	
		internal DatasetFeatureListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public DatasetFeature create(System.String tag,System.String oper)
		{
			return (DatasetFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper});
			}
		public void move(System.String tag,System.Int32 newPosition)
		{
			APIEngine.RunMethod(this,"move",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,newPosition});
		}
    }
}
