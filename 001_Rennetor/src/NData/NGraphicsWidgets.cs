/*
 * Wraps renderer events whose payload arrives later as binary data: a chunk carrying the event's
 * BinaryID makes it create its Event through a static factory from EventType and deserialize the
 * bytes into it. Also defines a row-and-column foreground color entry used by display tables.
 */
using System;
using System.Linq;

using System.Xml.Serialization;
using System.Xml.Schema;

namespace Rennetor.NData {
    public class NRendererEvent : IDisposable {
        // Factory used to create new renderer events.
        public static IRendererEventFactory factory;

        // Disposes the event.
        public void Dispose() {
            if (Event != null) {
                Event.Dispose();
            }
        }

        // Renderer event.
        public IRendererEvent Event {
            get; private set;
        }
        public int BinaryID {
            get;
            set;
        }
        public int EventType {
            get;
            set;
        }




        // Code for handling renderer events from the server.	    
        public void StoreBinaryData(int ID, byte[] binaryData) {
            if (BinaryID == ID) {
                // The factory is static and shared by every instance; while it is null no Event is
                // created and matching data is dropped. Once created, the Event is reused for each
                // later matching chunk.
                if (Event == null && factory != null) {
                    Event = factory.createEvent(EventType);
                }
                if (Event != null) {
                    Event.Deserialize(binaryData);
                }
            }    
        }

        public NRendererEvent GetCopy() {
            NRendererEvent copy = (NRendererEvent)MemberwiseClone();
            // The copy drops the Event so the two objects never share one disposable event or
            // dispose it twice.
            copy.Event = null;
            return copy;
        }
    }
    
    public class NTableCellForeground
    {
        public int Row
        {
            get;
            set;
        }
        public int Column
        {
            get;
            set;
        }
        public NColor Color
        {
            get;
            set;
        }
    }
}
