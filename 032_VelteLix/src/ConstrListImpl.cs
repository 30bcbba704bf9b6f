using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ConstrListImpl:ModelEntityListImpl<Constr>,ConstrList
    {
	
		internal ConstrListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public Constr create(System.String tag,System.Int32 nglobal)
		{
			return (Constr) APIEngine.RunMethod(this,"create",new System.Object[]{0,tag,5,nglobal});
			}
		public Constr create(System.String tag,System.String[] shtags)
		{
			return (Constr) APIEngine.RunMethod(this,"create",new System.Object[]{0,tag,1,shtags});
			}
    }
}
