/*
 * An exception that carries a native ANSI message in five parallel lists (messages, parameters,
 * details, files, lines), where one index describes one entry. The constructor adds a single entry
 * with only the message set. The getters return the lists themselves, so callers see, and can
 * change, the live data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace cscontext3d
{
	public class ManagedException : Exception, IDisposable
	{
        private List<String> m_messages;
        private List<List<Tuple<String, String>>> m_parameters;
        private List<String> m_details;
        private List<String> m_files;
        private List<String> m_lines;

		/// <summary>
		/// The base Exception gets no text, so Message keeps its default value and the native text
		/// is stored only in m_messages.
		/// </summary>
		public unsafe ManagedException(sbyte* msg_)
		{
			m_messages = new List<String>(1);
            m_parameters = new List<List<Tuple<String, String>>>(1);
            m_details = new List<String>(1);
            m_files = new List<String>(1);
            m_lines = new List<String>(1);

            IntPtr messagePointer = (IntPtr)msg_;
			String message = Marshal.PtrToStringAnsi(messagePointer);
			m_messages.Add(message);
            // Null placeholders keep every list the same length as m_messages, so index 0 lines up
            // across all five lists.
            m_parameters.Add(null);
            m_details.Add(null);
            m_files.Add(null);
            m_lines.Add(null);
		}

		private void Dispose_Internal()
		{
		}
        [return: MarshalAs(UnmanagedType.U1)]
		public Boolean empty()
		{
			return (m_messages == null || m_messages.Count == 0) ? true : false;
		}
        public List<String> getMessages()
        {
            return m_messages;
        }
        public List<List<Tuple<String, String>>> getParams()
        {
            return m_parameters;
        }
        public List<String> getDetails()
        {
            return m_details;
        }
        public List<String> getFiles()
        {
            return m_files;
        }
        public List<String> getLines()
        {
            return m_lines;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean p_)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
