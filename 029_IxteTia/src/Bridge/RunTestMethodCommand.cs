/*
 * Asks for a named method of a test class to be run, with no argument, with a single string
 * argument, or with a list of arguments that are each encoded as a type name and a value.
 */
using Rennetor.Command;

namespace IxteTia.Bridge {
    /// <summary>
    /// Command for running a test method within a class 
    /// </summary>
    public class RunTestMethodCommand : BridgeCommand {
        /// <param name="testClass">The class name</param>
        /// <param name="testMethod">The method name</param>
        public RunTestMethodCommand(string testClass, string testMethod)
            : base(CommandType.RUNTESTMETHOD) {
            AddParameter("TestClass", testClass);
            AddParameter("TestMethod", testMethod);
        }

        /// <param name="testClass">The class name</param>
        /// <param name="testMethod">The method name</param>
        /// <param name="argument">the argument name/value</param>
        public RunTestMethodCommand(string testClass, string testMethod, string argument)
            : base(CommandType.RUNTESTMETHOD) {
            AddParameter("TestClass", testClass);
            AddParameter("TestMethod", testMethod);
            AddParameter("Argument", argument);
        }

        public RunTestMethodCommand(string testClass, string testMethod, object[] args)
            : base(CommandType.RUNTESTMETHOD) {
            AddParameter("TestClass", testClass);
            AddParameter("TestMethod", testMethod);
            // A null args array is sent as ArgumentCount 0 with no per-argument parameters.
            int length = 0;
            if (args != null) {
                length = args.Length;
            }
            AddParameter("ArgumentCount", length);
            for (int i = 0; i < length; i++) {
                // The type is the runtime type's short name, such as Int32 or String[]; elements
                // must be non-null, or GetType throws.
                AddParameter("ArgumentType_" + i, args[i].GetType().Name);
                
                // Jagged string arrays are sent as they are; this test has to come before the
                // general array branch, which would otherwise reject them.
                if (args[i] is string[][]) {
                    AddParameter("ArgumentValue_" + i, (string[][])args[i]);
                } else if (args[i].GetType().IsArray) {
                    System.Array sarr = (System.Array)args[i];
                    string[] strArray = new string[sarr.Length];

                    // Each row of a jagged int array becomes its length followed by its values,
                    // separated by spaces: a row {4, 7} gives "2 4 7", and an empty row gives "0".
                    if (args[i] is int[][]) {
                        int[][] a = (int[][])args[i];
                        for (int j = 0; j < a.Length; j++) {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            sb.Append(a[j].Length);
                            for (int k = 0; k < a[j].Length; k++) {
                                sb.Append(' ').Append(a[j][k]);
                            }
                            strArray[j] = sb.ToString();
                        }
                    } else if (sarr.Rank == 1 && !sarr.GetType().GetElementType().IsArray) {
        		        for (int j = 0; j < sarr.Length; j++) {
        		  	        strArray[j] = sarr.GetValue(j).ToString();
                        }
                    } else {
        	  	        throw new System.ArgumentException("Unsupported argument type in RunTestMethod!");
                    }

                    AddParameter("ArgumentValue_" + i, strArray);
                } else {
                    // Any non-array argument is sent as its ToString text.
                    AddParameter("ArgumentValue_" + i, args[i].ToString());
                }
            }
        }
    }
}
