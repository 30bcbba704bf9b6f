// Stand-in for the native renderer's event port and event factory on the desktop's side: the factory
// makes events that keep their type and the bytes the server sent; the port takes them over, as the
// renderer would, and hands the renderer's messages to its listeners.
using Rennetor.NData;

namespace CsCustom
{
    public class RendererEvent : IRendererEvent
    {
        public RendererEvent(int eventType)
        {
            EventType = eventType;
        }

        public int EventType { get; private set; }

        public byte[] Data { get; private set; }

        public void Deserialize(byte[] data)
        {
            Data = data;
        }

        public void Dispose()
        {
        }
    }

    public class RendererEventFactory : IRendererEventFactory
    {
        private static readonly RendererEventFactory instance = new RendererEventFactory();

        public static RendererEventFactory GetInstance()
        {
            return instance;
        }

        public IRendererEvent createEvent(int eventType)
        {
            return new RendererEvent(eventType);
        }
    }

    /// <summary>Takes a message the renderer sends to the server.</summary>
    public delegate void RendererMessageHandler(RendererMessage rendererMessage);

    public class RendererEventClientPort
    {
        public RendererEventClientPort(object owner)
        {
        }

        // Nothing is rendered: the event is taken over and dropped.
        public void HandleEvent(NRendererEvent rendererEvent)
        {
        }

        /// <summary>Messages of the renderer for the server go to these listeners.</summary>
        public event RendererMessageHandler RendererMessageListeners;

        /// <summary>Hands a message of the renderer to the listeners, as the renderer does.</summary>
        public void RaiseRendererMessage(RendererMessage rendererMessage)
        {
            RendererMessageHandler listeners = RendererMessageListeners;
            if (listeners != null)
            {
                listeners(rendererMessage);
            }
        }
    }

    /// <summary>A message of the renderer for the server: its type, its bytes and how it is sent.</summary>
    public class RendererMessage
    {
        private readonly byte[] bytes;
        private readonly bool blocking;
        private readonly int mergeId;

        public RendererMessage(string messageType, byte[] bytes, bool blocking, int mergeId)
        {
            MessageType = messageType;
            this.bytes = bytes;
            this.blocking = blocking;
            this.mergeId = mergeId;
        }

        public string MessageType { get; private set; }

        public bool isBlocking()
        {
            return blocking;
        }

        public int getMessageMergeId()
        {
            return mergeId;
        }

        /// <summary>The message's bytes, at most maxSize of them.</summary>
        public byte[] Serialize(int maxSize)
        {
            if (bytes.Length <= maxSize)
            {
                return bytes;
            }
            byte[] head = new byte[maxSize];
            System.Array.Copy(bytes, head, maxSize);
            return head;
        }
    }
}
