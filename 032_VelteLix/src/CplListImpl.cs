using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class CplListImpl:PropFeatureListImpl,CplList
    {
	
		internal CplListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public Cpl create(System.String tag,System.String type)
		{
			return (Cpl) APIEngine.RunMethod(this,"create",new System.Object[]{0,tag,0,type});
			}
		public Cpl create(System.String tag,System.String type,System.String geom)
		{
			return (Cpl) APIEngine.RunMethod(this,"create",new System.Object[]{0,tag,0,type,0,geom});
			}
		public void move(System.String tag,System.Int32 newPosition)
		{
			APIEngine.RunMethod(this,"move",new System.Object[]{0,tag,5,newPosition});
		}
    }
}
