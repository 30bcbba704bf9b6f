/*
 * Gets and sets a file resource's resource name and archive name via APIEngine.RunMethod. The
 * getters cast the engine result to String. The setters return void, so unlike the Event or Field
 * setters they discard the engine result and cannot be chained.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FileResourceImpl : ModelEntityImpl, FileResource
    {
        internal FileResourceImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public String resource()
        {
            return (String)APIEngine.RunMethod(this, "resource", new object[] {  });
        }
        public void resource(String name)
        {
            APIEngine.RunMethod(this, "resource", new object[] { CommandFlags.NONE, name });
        }
        public String archive()
        {
            return (String)APIEngine.RunMethod(this, "archive", new object[] {  });
        }
        public void archive(String name)
        {
            APIEngine.RunMethod(this, "archive", new object[] { CommandFlags.NONE, name });
        }
    }
}
