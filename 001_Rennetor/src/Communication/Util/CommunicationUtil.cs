/*
 * Turns a variable argument list into named parameters on a BridgeCommand. It adds an argument
 * count, then a type name and a value for each index. Jagged string, int and double arrays are
 * passed through unchanged. Other one-dimensional arrays become string arrays, and any other value
 * is sent as its ToString text.
 */
using System;
using Rennetor.CommunicationUtil;
using Rennetor.Command;

namespace Communication.Util
{
    public class CommunicationUtil
    {
        public static void AddObjectArguments(BridgeCommand clientCommand, params object[] args)
        {
            int argCount = 0;
            // A null args array is sent as ArgumentCount 0 with no per-index parameters.
            if (args != null)
                argCount = args.Length;
            clientCommand.AddParameter("ArgumentCount", argCount);
            for (int i = 0; i < argCount; i++)
            {
                // The receiver gets the short type name (for example "Int32" or "String[][]")
                // under the same index as the value. A null element throws here because GetType is
                // called on it.
                clientCommand.AddParameter("ArgumentType_" + i, args[i].GetType().Name);
                if (args[i] is String[][])
                    clientCommand.AddParameter("ArgumentValue_" + i, args[i] as String[][]);
                else if (args[i] is int[][])
                    clientCommand.AddParameter("ArgumentValue_" + i, args[i] as int[][]);
                else if (args[i] is double[][])
                    clientCommand.AddParameter("ArgumentValue_" + i, args[i] as double[][]);
                else if (args[i].GetType().IsArray)
                {
                    // Convert Enum[] into a string array.
                    Array valueArray = args[i] as Array;
                    String[] strValueArray = new String[valueArray.Length];
                    // Arrays of rank 2 or higher, such as int[,], are rejected. Only the jagged
                    // forms handled above are supported.
                    if (valueArray.Rank != 1)
                        throw new ArgumentException("Unsupported argument type in CommunicationUtil.AddObjectArguments: " + args[i].GetType().Name);
                    for (int j = 0; j < valueArray.Length; j++)
                        strValueArray[j] = valueArray.GetValue(j).ToString();
                    clientCommand.AddParameter("ArgumentValue_" + i, strValueArray);
                }
                else
                    clientCommand.AddParameter("ArgumentValue_" + i, args[i].ToString());
            }
        }
    }
}
