/*
 * Creates events in a list by passing the tag and type to the engine's create command, each value
 * preceded by CommandFlags.NONE, and casting the result to Event.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class EventListImpl : ModelEntityListImpl<Event>, EventList
    {
        internal EventListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Event create(String tag, String type)
        {
            return (Event)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, type });
        }
    }
}
