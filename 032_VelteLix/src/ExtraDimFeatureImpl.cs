/*
 * Looks up a named LocalSelection on this feature by sending the name, flagged CommandFlags.NONE,
 * to the engine's selection command.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class ExtraDimFeatureImpl : PropFeatureImpl, ExtraDimFeature
    {
        internal ExtraDimFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public LocalSelection selection(String name)
        {
            return (LocalSelection)APIEngine.RunMethod(this, "selection", new object[] { CommandFlags.NONE, name });
        }
    }
}
