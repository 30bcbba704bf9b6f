/*
 * Defines data objects for physics test descriptors, conflicts, disconnect and lock information,
 * parsed values, preference values, printing, timing, view tags and widget data requests.
 * NAPIReturnValue is the only type with behavior: it joins binary chunks addressed to its BinaryID
 * into one byte array and can make a copy without that data. The other constructors only create
 * empty lists, so those properties start non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rennetor.NData {
    public class NCsPhysicsInterfaceTest {
        public NModelNavigatorPhysics Physics {
            get; set;
        }
        public string Sdim {
            get; set;
        }
        public string Area {
            get; set; 
        }
        public string Descr {
            get; set;
        }
        public string ApplID {
            get; set;
        }
    }

    public class NModelNavigatorPhysics {
        public string Tag {
            get; set;
        }
        public bool IsMultiphysicsContainer {
            get; set;
        }
    }

    public class NAPIReturnValue {
        public string ClassName {
            get; set;
        }
        public int ModelID {
            get;
            set;
        }
        public int ObjectID {
            get;
            set;
        }
        public int BinaryID {
            get;
            set;
        }
        /// <summary>
        /// With a private setter, Value changes only through StoreBinaryData and GetCopy.
        /// </summary>
        public byte[] Value {
            get;
            private set;
        }

        // Code for handling the buffers from the server.
        public void StoreBinaryData(int ID, byte[] binaryData) {
            // Chunks for other IDs are ignored, so a caller can offer every chunk to every holder.
            if (BinaryID == ID) {
                if (Value == null) {
                    // The first chunk's array is kept by reference, not copied, so later changes
                    // the caller makes to that array show through Value.
                    Value = binaryData;
                } else {
                    // Each later chunk is appended into a newly allocated array of the combined
                    // length, old bytes first; a 3-byte Value plus a 2-byte chunk gives 5 bytes.
                    // Empty later chunks leave Value unchanged.
                    if (binaryData.Length > 0) {
                        byte[] newValue = new byte[Value.Length + binaryData.Length];
                        System.Array.Copy(Value, newValue, Value.Length);
                        System.Array.Copy(binaryData, 0, newValue, Value.Length, binaryData.Length);
                        Value = newValue;
                    }
                }
            }
        }

        public NAPIReturnValue GetCopy() {
            NAPIReturnValue copy = (NAPIReturnValue)MemberwiseClone();
            // The clone shares every other field but starts with no data, so chunks stored into it
            // build a separate array.
            copy.Value = null;
            return copy;
        }
    }

    public class NConflict {
        public string ConflictType {
            get;
            set;
        }
        public int ModelID {
            get;
            set;
        }
    }

    public class NDisconnectInfo {
        public string ModelPath {
            get;
            set;
        }
        public string[] Licenses {
            get;
            set;
        }
        public string[] BlockedLicenses {
            get; 
            set;
        }
        public string[] NoTestLicenses {
            get; 
            set;
        }
    }

    public class NParseData {
	    public int IntValue {
	        get;
	        set;
	    }
	    public int[] IntArray {
	        get;
	        set;
	    }
	    public double DoubleValue {
	        get;
	        set;
	    }
	    public double[] DoubleArray {
	        get;
	        set;
	    }
	    public List<double[]> Double2DArray {
	        get;
	        set;
	    }
	    public double ComplexRe {
	        get;
	        set;
	    }
	    public double ComplexIm {
	        get;
	        set;
	    }
	    public List<double[]> ComplexRe2DArray {
	        get;
	        set;
	    }
	    public List<double[]> ComplexIm2DArray {
	        get;
	        set;
	    }
	    public string Type {
	        get;
	        set;
	    }
	    /// <summary>
	    /// Only the 2D lists get instances; IntArray, DoubleArray and Type stay null until set.
	    /// </summary>
	    public NParseData() {
	        Double2DArray = new List<double[]>();
	        ComplexRe2DArray = new List<double[]>();
	        ComplexIm2DArray = new List<double[]>();
	    }
	}

	public class NPreferenceValue {
        public string StringValue {
            get;
            set;
        }
        public bool BoolValue {
            get;
            set;
        }
        public int IntValue {
            get;
            set;
        }
        public string[] StringArrayValue {
            get;
            set;
        }
    }

    public class NPrint {
        public string ImagePath {
            get;
            set;
        }
        public int Resolution {
            get;
            set;
        }
    }

    public class NServerLockedInfo {
        public string Session {
            get;
            set;
        }
        public string HostName {
            get;
            set;
        }
        public string UserName {
            get;
            set;
        }
        public string RunningCommand {
            get;
            set;
        }
    }

    public class NSuitePhysicsArea {
        /// <summary>
        /// The setter is public, so PhysicsTests can be replaced even though the constructor
        /// creates an empty list.
        /// </summary>
        public List<NCsPhysicsInterfaceTest> PhysicsTests {
            get; set;
        }
        public string Description {
            get; set;
        }
        public NSuitePhysicsArea() {
            PhysicsTests = new List<NCsPhysicsInterfaceTest>();
        }
    }

    public class NSystemProperties {
	    /// <summary>
	    /// With a protected setter, the list created in the constructor is filled in place.
	    /// </summary>
	    public List<string> NameValuePairs {
	        get;
	        protected set;
	    }
	    public NSystemProperties() {
            NameValuePairs = new List<string>();
	    }
	}

    public class NTestWebApplication {
        public string Application { 
            get; set; 
        }
        public string Browser { 
            get; set; 
        }
    }

	public class NTimeInfo {
        public string[] TaskNames {
            get;
            set;
        }
         public double[] TaskTimes {
            get;
            set;
        }
    }
    

    public class NViewTag {
        public string ViewContainer {
	        get;
	        set;
	    }
	    public string ViewTag {
	        get;
	        set;
	    }
    }

    public class NWidgetDataRequest {
        public string DesktopTag {
            get; set;
        }
        public string ViewTag {
            get; set;
        }
        public string ParentGridTag {
            get; set;
        }
        /// <summary>
        /// With a private setter, tags are added to the list the constructor creates.
        /// </summary>
        public List<string> WidgetTags {
            get; 
            private set;
        }
        public NWidgetDataRequest() {
            WidgetTags = new List<string>();
        }
    }
    
    public class NWidgetText {
        public string Text {
            get; set;
        }
    }
}
