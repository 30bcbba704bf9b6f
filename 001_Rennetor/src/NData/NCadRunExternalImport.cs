/*
 * CAD import request with client and model paths, a CAD type, a search directory and a CAD
 * property array that starts empty.
 */
using System;

namespace Rennetor.NData {

    public class NCadRunExternalImport : NCadOperation {
        public string ClientPath { get; set; }
        public string CadType { get; set; }
        public string ModelPath { get; set; }
        public string ModelSearchDir { get; set; }
        public string[] CadProp { get; set; }

        public NCadRunExternalImport() {
            CadProp = new String[0];
        }
    }
}
