/*
 * Reports whether a renderer can start, and only the two factory methods can build one.
 * createFatal wraps a native message as the single missing requirement and sets InternalError.
 * createFulfilled records the renderer type, leaves no missing requirements and sets Nothing.
 * isRendererRequirementsFulfilled then only checks whether that list is empty.
 */
using System;
using System.Runtime.InteropServices;

namespace cscontext3d
{
    public class ManagedRendererInitStatus
    {
        public static unsafe ManagedRendererInitStatus createFatal(sbyte* message_)
        {
            ManagedRendererInitStatus actualInitStatus = new ManagedRendererInitStatus();

            // PtrToStringAnsi reads up to the first zero byte. The renderer type stays null for a
            // fatal result.
            actualInitStatus.m_missingRequirements = new string[] { Marshal.PtrToStringAnsi((IntPtr)message_) };
            actualInitStatus.m_missingRequirementAction = MissingRequirementAction.InternalError;

            return actualInitStatus;
        }

        public static ManagedRendererInitStatus createFulfilled(String rendererType)
        {
            ManagedRendererInitStatus actualInitStatus = new ManagedRendererInitStatus();

            actualInitStatus.m_typeString = rendererType;
            actualInitStatus.m_missingRequirements = new string[0];
            actualInitStatus.m_missingRequirementAction = MissingRequirementAction.Nothing;

            return actualInitStatus;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isRendererRequirementsFulfilled()
        {
            // A fatal status always has one entry, so it returns false; a fulfilled status returns
            // true.
            return m_missingRequirements.Length == 0;
        }

        public String[] getMissingRequirements() {
            return m_missingRequirements;
        }

        public MissingRequirementAction getMissingRequirementAction()
        {
            return m_missingRequirementAction;
        }

        public String getRendererType()
        {
            return m_typeString;
        }

        private ManagedRendererInitStatus() { }

        private String m_typeString;
        private String[] m_missingRequirements;
        private MissingRequirementAction m_missingRequirementAction;
    }
}
