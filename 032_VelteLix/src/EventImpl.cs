/*
 * Exposes an event entity's condition, period, start and reinit settings by forwarding each call
 * by name to APIEngine.RunMethod, with this object as the target. Overloads without arguments send
 * an empty argument array and cast the result to String or InitList. Overloads with an argument
 * send it after a CommandFlags.NONE marker and cast the result to Event or Init.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class EventImpl : ModelEntityImpl, Event
    {
        /// <summary>
        /// Only code inside the assembly can create instances, and both identifiers go unchanged to
        /// the base class.
        /// </summary>
        internal EventImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Event condition(String expr)
        {
            return (Event)APIEngine.RunMethod(this, "condition", new object[] { CommandFlags.NONE, expr });
        }
        public String condition()
        {
            return (String)APIEngine.RunMethod(this, "condition", new object[] {  });
        }
        public Event period(String expr)
        {
            return (Event)APIEngine.RunMethod(this, "period", new object[] { CommandFlags.NONE, expr });
        }
        public String period()
        {
            return (String)APIEngine.RunMethod(this, "period", new object[] {  });
        }
        public InitList reinit()
        {
            return (InitList)APIEngine.RunMethod(this, "reinit", new object[] {  });
        }
        public Init reinit(String tag)
        {
            return (Init)APIEngine.RunMethod(this, "reinit", new object[] { CommandFlags.NONE, tag });
        }
        public Event start(String expr)
        {
            return (Event)APIEngine.RunMethod(this, "start", new object[] { CommandFlags.NONE, expr });
        }
        public String start()
        {
            return (String)APIEngine.RunMethod(this, "start", new object[] {  });
        }
    }
}
