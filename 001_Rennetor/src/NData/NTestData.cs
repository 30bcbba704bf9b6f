/*
 * Test data bundle holding one model data item, a model data list and physics areas. Both lists
 * start empty.
 */
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NTestData {
        public NModelData ModelData{ get; set; }
        public List<NModelData> ModelDataList { get; set; }
        public List<NSuitePhysicsArea> SuitePhysicsAreas { get; set; }

        public NTestData() {
            ModelDataList = new List<NModelData>();
            SuitePhysicsAreas = new List<NSuitePhysicsArea>();
        }
    }
}
