/*
 * Reads and edits named variables in an expression entity by forwarding calls to
 * APIEngine.RunMethod. Each variable is set with an expression and an optional description. The
 * setters, remove and rename return the result cast to ExpressionBase, get and descr(var) return
 * strings, and varnames returns a String[]. descr both reads and writes, and which one happens
 * depends on whether a description string is passed.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class ExpressionBaseImpl : ModelEntityImpl, ExpressionBase
    {
        internal ExpressionBaseImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public ExpressionBase set(String var, String expr)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "set", new object[] { CommandFlags.NONE, var, CommandFlags.NONE, expr });
        }
        /// <summary>
        /// A numeric value is flagged CommandFlags.NUMERIC instead of NONE. So set("a", 2.5) sends
        /// { NONE, "a", NUMERIC, 2.5 }, while set("a", "2.5") sends { NONE, "a", NONE, "2.5" }.
        /// </summary>
        public ExpressionBase set(String var, double expr)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "set", new object[] { CommandFlags.NONE, var, CommandFlags.NUMERIC, expr });
        }
        public ExpressionBase set(String var, String expr, String descr)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "set", new object[] { CommandFlags.NONE, var, CommandFlags.NONE, expr, CommandFlags.NONE, descr });
        }
        public ExpressionBase set(String var, double expr, String descr)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "set", new object[] { CommandFlags.NONE, var, CommandFlags.NUMERIC, expr, CommandFlags.NONE, descr });
        }
        public String[] varnames()
        {
            // If the engine returns null the cast yields null, and any other non-array type throws
            // InvalidCastException.
            return (String[])APIEngine.RunMethod(this, "varnames", new object[] {  });
        }
        public String get(String var)
        {
            return (String)APIEngine.RunMethod(this, "get", new object[] { CommandFlags.NONE, var });
        }
        public String descr(String var)
        {
            return (String)APIEngine.RunMethod(this, "descr", new object[] { CommandFlags.NONE, var });
        }
        public ExpressionBase remove(String var)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "remove", new object[] { CommandFlags.NONE, var });
        }
        public ExpressionBase descr(String var, String descr)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "descr", new object[] { CommandFlags.NONE, var, CommandFlags.NONE, descr });
        }
        public ExpressionBase rename(String oldName, String newName)
        {
            return (ExpressionBase)APIEngine.RunMethod(this, "rename", new object[] { CommandFlags.NONE, oldName, CommandFlags.NONE, newName });
        }
    }
}
