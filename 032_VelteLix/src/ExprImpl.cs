using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ExprImpl:ExpressionEntityImpl,Expr
    {
	
		internal ExprImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public XDLocalSelection selection()
		{
			return (XDLocalSelection) APIEngine.RunMethod(this,"selection",new System.Object[]{});
			}
		public void  loadFile(System.String path)
		{
			APIEngine.RunMethod(this,"loadFile",new System.Object[]{0,path});
			}
		public void  loadFile(System.String path,char delim)
		{
			APIEngine.RunMethod(this,"loadFile",new System.Object[]{0,path,21,delim});
			}
		public void  loadFile(System.String path,System.String sheet,System.String cell)
		{
			APIEngine.RunMethod(this,"loadFile",new System.Object[]{0,path,0,sheet,0,cell});
			}
		public void  saveFile(System.String path)
		{
			APIEngine.RunMethod(this,"saveFile",new System.Object[]{0,path});
			}
		public void  saveFile(System.String path,char delim)
		{
			APIEngine.RunMethod(this,"saveFile",new System.Object[]{0,path,21,delim});
			}
		public void  saveFile(System.String path,System.String sheet,System.String cell,System.Boolean includeHeaders,System.Boolean overwrite)
		{
			APIEngine.RunMethod(this,"saveFile",new System.Object[]{0,path,0,sheet,0,cell,3,includeHeaders,3,overwrite});
		}
    }
}
