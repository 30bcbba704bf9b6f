/*
 * Collects small display payloads: a clipboard image path, a new-window tag, paint panels with
 * positioned paintables, a histogram paintable, a run-action tag and the status bar. NStatusBar is
 * the only type with logic: it decodes a binary chunk addressed to its BinaryID into server memory
 * text, a tooltip and a client-memory update flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Rennetor.NData
{
    public class NClipboardImage
    {
        public string ImagePath
        {
            get;
            set;
        }
        public bool IsSet
        {
            get;
            set;
        }
    }
    
    public partial class NNewWindow
    {
	    public string AddTag {
	        get;
	        set;
	    }
    }
    
    public class NPaintPanel : NContainer
    {
        public List<NPaintable> Paintables
        {
            get;
            protected set;
        }
        public int Width
        {
            get;
            set;
        }
        public int Height
        {
            get;
            set;
        }
        public NPaintPanel()
        {
            // Paintables starts empty, and outside code can only fill it in place.
            Paintables = new List<NPaintable>();
        }
    }
    
    public class NPaintable
    {
        public string PaintableTag
	    {
	    	get;
	    	set;
	    }
        public int XRel
	    {
	    	get;
	    	set;
	    }
        public int YRel
	    {
	    	get;
	    	set;
	    }
        public int Width
	    {
	    	get;
	    	set;
	    }
        public int Height
	    {
	    	get;
	    	set;
	    }
        public bool IsVisible
	    {
	    	get;
	    	set;
	    }
    }
    
    public class NQualityHistogramPainter : NPaintable
    {
        public int[] Distr
	    {
	    	get;
	    	set;
	    }
        public int Margin
	    {
	    	get;
	    	set;
	    }
        public int ExtraMargin
	    {
	    	get;
	    	set;
	    }
	    
        public NQualityHistogramPainter()
        {
            Distr = new int[]{};
        }
    }
    
    public class NRunAction
    {
        // Getter and setters.
        public string ActionTag {
            get;
            set;
        }
    }

    public class NStatusBar
    {
	    public int BinaryID {
	        get;
	        set;
	    }
        
        public bool ShowConnection {
            get;
            set;
        }

        public bool ShowMemory {
            get;
            set;
        }

        public bool ShowProgress {
            get;
            set;
        }
        
        public bool ShowProgressViewButton {
            get;
            set;
        }

        public string[] ServerMemory {
            get;
            set;
        }

        public string ServerMemoryTooltip {
	        get;
	        set;
	    }
        
        public bool UpdateClientMemory {
            get;
            set;
        }

        public string ClientString {
            get;
            set;
        }

        public string ServerString {
            get;
            set;
        }

        public void StoreBinaryData(int ID, byte[] binaryData) {
            // Chunks for other IDs and empty chunks are ignored; a null chunk with a matching ID
            // throws when Length is read.
            if (BinaryID == ID && binaryData.Length > 0) {
                // Encoding.Default depends on the runtime and platform, so the mapping from bytes
                // to text follows that default encoding.
                string completeString = System.Text.Encoding.Default.GetString(binaryData);
                // Expects at least four NUL-separated fields and ignores any extras. For example,
                // "1 GB\02 GB\0Memory\0true" yields ServerMemory {"1 GB", "2 GB"}, tooltip
                // "Memory" and UpdateClientMemory true. Fewer fields throw
                // IndexOutOfRangeException, and a fourth field that is not true or false in any
                // case throws FormatException.
                string[] parts = completeString.Split(new char[] {'\0'});
                ServerMemory = new string[] {parts[0], parts[1]};
                ServerMemoryTooltip = parts[2];
                UpdateClientMemory = Boolean.Parse(parts[3]);
            }
        }
	}
}
