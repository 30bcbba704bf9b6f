/*
 * Tree context holding the selection as a list of strings, starting empty.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
    public class NTreeContext {
        public List<string> Selection { get; set; }

        public NTreeContext() {
            Selection = new List<string>();
        }
    }
}
