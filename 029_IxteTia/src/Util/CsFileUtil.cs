/*
 * Small file helpers: reading a text file into an array of lines and deleting a file.
 */
using Rennetor.Util;
using System;
using System.IO;
using System.Collections.Generic;

namespace IxteTia.Util
{
    public class CsFileUtil
    {
		/// <summary>
		/// Reads every line in order. An IOException, including file not found, becomes a
		/// CsException carrying its message, and the reader is closed in all cases.
		/// </summary>
		public static String[] ReadTextFile(String filePath)
		{
			List<String> list=new List<String>();
			StreamReader reader = null;
			try
			{
				reader = File.OpenText(filePath);
				while(true)
				{
					String line=reader.ReadLine();
					if(line==null)
						break;
					list.Add(line);
				}
			}
			catch(IOException e)
			{
				throw new CsException(e.Message);
			}
			finally
			{
				if(reader!=null)
					reader.Close();
			}
			return list.ToArray();
		}

        public static bool DeleteFile(FileInfo file)
        {
			// A null file counts as already deleted and returns true.
			if(file != null)
			{
				file.Delete();
				return !file.Exists;
			}
			return true;
        }
    }
}
