/*
 * Manages a list of export features through APIEngine.RunMethod, passing this list as the target.
 * The three create overloads all send the same engine command name, create. They differ only in
 * how many string values follow: two, three or four, each flagged CommandFlags.NONE, so the engine
 * can tell them apart only by argument count.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class ExportFeatureListImpl : PropFeatureListImpl, ExportFeatureList
    {
        internal ExportFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public ExportFeature create(String tag, String oper)
        {
            return (ExportFeature)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, oper });
        }
        public ExportFeature create(String tag, String plotGroupTag, String exportType)
        {
            return (ExportFeature)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, plotGroupTag, CommandFlags.NONE, exportType });
        }
        public void run()
        {
            APIEngine.RunMethod(this, "run", new object[] {  });
        }
        public ExportFeature create(String tag, String plotGroupTag, String plotName, String exportType)
        {
            return (ExportFeature)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, plotGroupTag, CommandFlags.NONE, plotName, CommandFlags.NONE, exportType });
        }
        public void move(String tag, int newPosition)
        {
            // The position is an int and is flagged MULTIPLE rather than NONE, the same marker
            // these classes put before every integer argument.
            APIEngine.RunMethod(this, "move", new object[] { CommandFlags.NONE, tag, CommandFlags.MULTIPLE, newPosition });
        }
    }
}
