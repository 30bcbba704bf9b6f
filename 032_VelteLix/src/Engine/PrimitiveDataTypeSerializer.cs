/*
 * Turns a flat list of type-code and value pairs into one byte buffer, and turns a single typed
 * reply buffer back into a value. Serialize writes a header, then for each pair a marker byte, the
 * four-byte code, a presence byte and the payload. Deserialize reads one code, skips one byte and
 * dispatches on the code to the matching reader. Every multi-byte number passes through the write
 * and read helpers, which reverse BitConverter's byte order. Arrays carry a four-byte length, with
 * -1 for null, and each extra dimension wraps the next lower one's writer, so readers must consume
 * fields in exactly the written order.
 */
using System;
using System.IO;
using System.Text;

namespace VelteLix.Engine
{
	
	public class PrimitiveDataTypeSerializer
	{
		/// <summary>
		/// Type codes written as the four-byte tag in front of each value; Serialize and
		/// Deserialize both switch on these numbers, so a code must mean the same payload layout on
		/// both sides.
		/// </summary>
		public const int STRING = 0;
		public const int STRINGARRAY = 1;
		public const int STRINGMATRIX = 2;
		public const int BOOLEAN = 3;
		public const int BOOLEANARRAY = 4;
		public const int BOOLEANMATRIX = 20;
		public const int INT = 5;
		public const int INTARRAY = 6;
		public const int INTMATRIX = 7;
		public const int INTTRIARRAY = 8;
		public const int INTQUADARRAY = 9;
		public const int BYTEARRAY = 10;
		public const int LONG = 11;
		public const int DOUBLE = 12;
		public const int DOUBLEARRAY = 13;
		public const int DOUBLEMATRIX = 14;
		public const int DOUBLETRIARRAY = 15;
		public const int DOUBLEQUADARRAY = 16;
		public const int FLOATARRAY = 17;
		public const int FLOATMATRIX = 18;
		public const int CHAR = 21;
		/// <summary>
		/// Tags a model object reference, which is sent as its model and object identifiers rather
		/// than as a plain value.
		/// </summary>
		public const int PRIMITIVE_MODEL_ENTITY = 1000;
		
		/// <summary>
		/// Expects objects laid out as code, value, code, value; an odd length makes objects[i + 1]
		/// throw IndexOutOfRangeException. Each code must be a boxed int, and each value must cast
		/// or unbox to the type its code names, else InvalidCastException. Example: { INT, 7 }
		/// gives 01, 00 00 00 01, 01, 00 00 00 05, 01, 00 00 00 07.
		/// </summary>
		public static byte[] Serialize(object[] objects)
		{
			MemoryStream stream = new MemoryStream();
			
			// Header of one marker byte, then the number of pairs, so the reader knows how many
			// entries follow.
			stream.WriteByte(1);
			writeInt(stream, objects.Length / 2);
			
			for (int i = 0; i < objects.Length; i += 2)
			{
				// Each entry starts with its own marker byte before its code.
				stream.WriteByte(1);
				
				writeInt(stream, (int) objects[i]);
				
				// A null value becomes presence byte 0 with no payload, so the code is still sent
				// but nothing follows it.
				if (objects[i + 1] == null)
				{
					stream.WriteByte(0);
				}
				else
				{
					stream.WriteByte(1);
					switch ((int) objects[i])
					{
						
						case STRING:  writeString(stream, (string) objects[i + 1]); break;
						
						case STRINGARRAY:  writeStringArray(stream, (string[]) objects[i + 1]); break;
						
						case STRINGMATRIX:  writeStringMatrix(stream, (string[][]) objects[i + 1]); break;
						
						// A single bool takes one byte: 1 for true, 0 for false.
						case BOOLEAN:  stream.WriteByte((byte)(((bool) objects[i + 1])?1:0)); break;
						
						case BOOLEANARRAY:  writeBooleanArray(stream, (bool[]) objects[i + 1]); break;
						
						case BOOLEANMATRIX:  writeBooleanMatrix(stream, (bool[][]) objects[i + 1]); break;
						
						case INT:  writeInt(stream, (int) objects[i + 1]); break;
						
						case INTARRAY:  writeIntArray(stream, (int[]) objects[i + 1]); break;
						
						case INTMATRIX:  writeIntMatrix(stream, (int[][]) objects[i + 1]); break;
						
						case INTTRIARRAY:  writeInt3DArray(stream, (int[][][]) objects[i + 1]); break;
						
						case INTQUADARRAY:  writeInt4DArray(stream, (int[][][][]) objects[i + 1]); break;
						
						case BYTEARRAY:  writeByteArray(stream, (byte[]) objects[i + 1]); break;
						
						case LONG:  writeLong(stream, (long) objects[i + 1]); break;
						
						case DOUBLE:  writeDouble(stream, (double) objects[i + 1]); break;
						
						case DOUBLEARRAY:  writeDoubleArray(stream, (double[]) objects[i + 1]); break;
						
						case DOUBLEMATRIX:  writeDoubleMatrix(stream, (double[][]) objects[i + 1]); break;
						
						case DOUBLETRIARRAY:  writeDouble3DArray(stream, (double[][][]) objects[i + 1]); break;
						
						case DOUBLEQUADARRAY:  writeDouble4DArray(stream, (double[][][][]) objects[i + 1]); break;
						
						case FLOATARRAY:  writeFloatArray(stream, (float[]) objects[i + 1]); break;
						
						case FLOATMATRIX:  writeFloatMatrix(stream, (float[][]) objects[i + 1]); break;
						
						case CHAR:  writeChar(stream, (char) objects[i + 1]); break;
						
						case PRIMITIVE_MODEL_ENTITY:  writeModelEntity(stream, (PrimitiveModelEntityImpl) objects[i + 1]); break;
						
							// An unknown code throws after earlier entries are already in the
							// stream; the partial buffer is never returned because the exception
							// leaves before ToArray.
							default:  throw new System.Exception("Unknown data type.");
						
					}
				}
			}
			
			return stream.ToArray();
		}

        /// <summary>
        /// Decodes exactly one value: a lone zero byte means null; otherwise a four-byte code, one
        /// skipped byte, then the payload for that code. There is no count, and any bytes after the
        /// payload are ignored.
        /// </summary>
        internal static object Deserialize(byte[] value)
        {
            
            if (value.Length == 1 && value[0] == 0)
                return null;

            MemoryStream stream = new MemoryStream(value);
            int nParam = readInt(stream);

            // Skips the byte between the code and the payload without checking it, so the payload
            // reader starts right after it.
            stream.ReadByte();


            switch (nParam)
            {
                case STRING: return readString(stream);

                case STRINGARRAY: return readStringArray(stream);

                case STRINGMATRIX: return readStringMatrix(stream);

                // Any byte other than 1 decodes as false.
                case BOOLEAN: return stream.ReadByte() == 1;

                case BOOLEANARRAY: return readBooleanArray(stream);

                case BOOLEANMATRIX: return readBooleanMatrix(stream);

                case INT: return readInt(stream);

                case INTARRAY: return readIntArray(stream);

                case INTMATRIX: return readIntMatrix(stream);

                case INTTRIARRAY: return readInt3DArray(stream);

                case INTQUADARRAY: return readInt4DArray(stream);

                case BYTEARRAY: return readByteArray(stream);

                case LONG: return readLong(stream);

                case DOUBLE: return readDouble(stream);

                case DOUBLEARRAY: return readDoubleArray(stream);

                case DOUBLEMATRIX: return readDoubleMatrix(stream);

                case DOUBLETRIARRAY: return readDouble3DArray(stream);

                case DOUBLEQUADARRAY: return readDouble4DArray(stream);

                case FLOATARRAY: return readFloatArray(stream);

                case FLOATMATRIX: return readFloatMatrix(stream);

                case CHAR: return readChar(stream);

                default: throw new System.Exception("Unknown data type.");
            }
        }

		/// <summary>
		/// BitConverter uses the machine's byte order; reversing it on little-endian hardware puts
		/// the most significant byte first, so 258 is written as 00 00 01 02. The long, double,
		/// float and char writers follow the same reverse-then-write pattern.
		/// </summary>
		private static void writeInt(MemoryStream stream, int value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			stream.Write(bytes, 0, bytes.Length);
		}

        /// <summary>
        /// Undoes writeInt by reversing the four bytes before BitConverter.ToInt32, so 00 00 01 02
        /// reads back as 258.
        /// </summary>
        private static int readInt(MemoryStream stream)
		{
            byte[] valueBytes = new byte[4];
            stream.Read(valueBytes, 0, 4);
            Array.Reverse(valueBytes);
            return BitConverter.ToInt32(valueBytes, 0);
        }

		private static void writeLong(MemoryStream stream, long value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			stream.Write(bytes, 0, bytes.Length);
		}

        private static long readLong(MemoryStream stream)
		{
            byte[] valueBytes = new byte[8];
            stream.Read(valueBytes, 0, 8);
            Array.Reverse(valueBytes);
            return BitConverter.ToInt64(valueBytes, 0);
        }

		private static void writeDouble(MemoryStream stream, double value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			stream.Write(bytes, 0, bytes.Length);
		}
		

        /// <summary>
        /// Reverses the eight IEEE 754 bytes before conversion, so the byte holding the sign and
        /// exponent comes first on the wire.
        /// </summary>
        private static double readDouble(MemoryStream stream)
		{
            byte[] valueBytes = new byte[8];
            stream.Read(valueBytes, 0, 8);
            Array.Reverse(valueBytes);
            return BitConverter.ToDouble(valueBytes, 0);
        }

		private static void writeFloat(MemoryStream stream, float value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			stream.Write(bytes, 0, bytes.Length);
		}

        private static float readFloat(MemoryStream stream)
		{
            byte[] valueBytes = new byte[4];
            stream.Read(valueBytes, 0, 4);
            Array.Reverse(valueBytes);
            return BitConverter.ToSingle(valueBytes, 0);
        }

		/// <summary>
		/// The length prefix counts UTF-8 bytes, not characters: "é" is one char but is written as
		/// 00 00 00 02 then C3 A9.
		/// </summary>
		private static void writeString(MemoryStream stream, string value)
		{
			byte[] strValue = Encoding.UTF8.GetBytes(value);
			writeInt(stream, strValue.Length);
			stream.Write(strValue, 0, strValue.Length);
		}

        /// <summary>
        /// Reads the byte-count prefix, then that many bytes, and decodes them as UTF-8; a zero
        /// length yields an empty string.
        /// </summary>
        private static string readString(MemoryStream stream)
        {
            int strLength = readInt(stream);
            byte[] strValue = new byte[strLength];
            stream.Read(strValue, 0, strLength);
            return Encoding.UTF8.GetString(strValue);
        }
		
		/// <summary>
		/// A null array is written as length -1, and a null element gets flag byte 0 with no data,
		/// so null and empty strings stay distinct. Example: {"a", null} writes 00 00 00 02, 01, 00
		/// 00 00 01, 61, 00.
		/// </summary>
		private static void writeStringArray(MemoryStream stream, string[] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			byte[] bytes;
			
			foreach (string s in value)
			{
				
				if (s == null)
				{
					stream.WriteByte(0);
				}
				else
				{
					stream.WriteByte(1);
					bytes = Encoding.UTF8.GetBytes(s);
					writeInt(stream, bytes.Length);
					stream.Write(bytes, 0, bytes.Length);
				}
			}
		}

        /// <summary>
        /// Elements whose flag byte is not 1 stay null, which matches the writer's 0 flag.
        /// </summary>
        private static string[] readStringArray(MemoryStream stream)
        {
            int arrayLength = readInt(stream);

            if (arrayLength == -1)
                return null;

            string[] array = new string[arrayLength];

            for (int index = 0; index < array.Length; index++)
            {
                if (stream.ReadByte() == 1)
                    array[index] = readString(stream);
            }

            return array;
        }

		/// <summary>
		/// Writes the outer length, then each row through writeStringArray, so a null row carries
		/// its own -1 length.
		/// </summary>
		private static void writeStringMatrix(MemoryStream stream, string[][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (string[] strArr in value)
			{
				writeStringArray(stream, strArr);
			}
		}

        /// <summary>
        /// Reads the outer length, then one string array per row, in the same order the writer
        /// used.
        /// </summary>
        private static string[][] readStringMatrix(MemoryStream stream)
        {
            int arrayLength = readInt(stream);
            
            if (arrayLength == -1)
                return null;
            
            string[][] array = new string[arrayLength][];
            
            for (int index = 0; index < array.Length; index++)
            {
                array[index] = readStringArray(stream);
            }
            
            return array;
        }

		/// <summary>
		/// A char is one UTF-16 code unit, written as two bytes with the high byte first.
		/// </summary>
		private static void writeChar(MemoryStream stream, char value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			stream.Write(bytes, 0, bytes.Length);
		}

        private static char readChar(MemoryStream stream)
        {
            byte[] charValue = new byte[2];
            stream.Read(charValue, 0, 2);
            Array.Reverse(charValue);
            return BitConverter.ToChar(charValue, 0);
        }

		/// <summary>
		/// Packs eight flags per byte after the length, with the first element in the lowest bit.
		/// </summary>
		private static void writeBooleanArray(MemoryStream stream, bool[] value)
		{
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			// (n + 7) / 8 rounds up: 3 flags need 1 byte and 9 flags need 2.
			int bytes = (value.Length + 7) / 8;
			int cnt = 0;
			
			for (int i = 0; i < bytes; i++)
			{
				int bits = 0;
				int mask = 1;
				// lim stops the last byte at the array end, leaving its unused high bits at 0.
				// Example: {true, false, true} sets masks 1 and 4 and writes 0x05.
				int lim = Math.Min(cnt + 8, value.Length);
				
				while (cnt < lim)
				{
					if (value[cnt++])
					{
						bits |= mask;
					}
					
					mask <<= 1;
				}
				
				stream.WriteByte((byte)bits);
			}
		}

		/// <summary>
		/// Outer length, then every row packed on its own by writeBooleanArray, so each row starts
		/// on a fresh byte.
		/// </summary>
		private static void writeBooleanMatrix(MemoryStream stream, bool[][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (bool[] boolArr in value)
			{
				writeBooleanArray(stream, boolArr);
			}
		}

        /// <summary>
        /// Mirrors writeBooleanArray: each byte is read low bit first and shifted right, and lim
        /// skips the padding bits of the final byte.
        /// </summary>
        private static bool[] readBooleanArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);

            if (valueLength == -1)
                return null;

            bool[] array = new bool[valueLength];
            
            int bytes = (valueLength + 7) / 8;
            int cnt = 0;
            
            for (int i = 0; i < bytes; i++)
            {
                int bits = stream.ReadByte();
                int lim = Math.Min(cnt + 8, valueLength);
                
                while (cnt < lim)
                {
                    array[cnt++] = (bits & 1) != 0;
                    bits >>= 1;
                }
            }

            return array;
        }

        private static bool[][] readBooleanMatrix(MemoryStream stream)
        {
            int valueLength = readInt(stream);

            if (valueLength == -1)
                return null;

            bool[][] array = new bool[valueLength][];

            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readBooleanArray(stream);
            }

            return array;
        }

		/// <summary>
		/// Four bytes per element after the length; {1, 2} writes 00 00 00 02, 00 00 00 01, 00 00
		/// 00 02.
		/// </summary>
		private static void writeIntArray(MemoryStream stream, int[] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (int i in value)
			{
				writeInt(stream, i);
			}
		}
		
        private static int[] readIntArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);

            if (valueLength == -1)
                return null;

            int[] array = new int[valueLength];

            for (int index = 0; index < array.Length; index++)
            {
                array[index] = readInt(stream);
            }

            return array;
        }

		/// <summary>
		/// Rows are written one after another, each with its own length, so rows may differ in
		/// length; {{1, 2}, null} writes 2, then 2, 1, 2, then -1, each as four bytes.
		/// </summary>
		private static void writeIntMatrix(MemoryStream stream, int[][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (int[] intArr in value)
			{
				writeIntArray(stream, intArr);
			}
		}

        private static int[][] readIntMatrix(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            int[][] array = new int[valueLength][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readIntArray(stream);
            }
            
            return array;
        }

		/// <summary>
		/// Adds one more level of length prefix around writeIntMatrix; the 4D writer wraps this one
		/// the same way.
		/// </summary>
		private static void writeInt3DArray(MemoryStream stream, int[][][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (int[][] int3dArr in value)
			{
				writeIntMatrix(stream, int3dArr);
			}
		}

        /// <summary>
        /// Reads the levels in the order they were written; each nested reader consumes its own
        /// length, so one misread length shifts every later field.
        /// </summary>
        private static int[][][] readInt3DArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            int[][][] array = new int[valueLength][][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readIntMatrix(stream);
            }
            
            return array;
        }

		private static void writeInt4DArray(MemoryStream stream, int[][][][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (int[][][] int4dArr in value)
			{
				writeInt3DArray(stream, int4dArr);
			}
		}

        /// <summary>
        /// Outer length, then one 3D array per slot, and each slot handles its own -1 null.
        /// </summary>
        private static int[][][][] readInt4DArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            int[][][][] array = new int[valueLength][][][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readInt3DArray(stream);
            }
            
            return array;
        }

		/// <summary>
		/// Each element goes through writeDouble, eight bytes apiece, after the length.
		/// </summary>
		private static void writeDoubleArray(MemoryStream stream, double[] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			double tmp;
			
			foreach (double d in value)
			{
				tmp = d;
				writeDouble(stream, tmp);
			}
		}

        private static double[] readDoubleArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);

            if (valueLength == -1)
                return null;

            double[] array = new double[valueLength];

            for (int index = 0; index < array.Length; index++)
            {
                array[index] = readDouble(stream);
            }

            return array;
        }

		private static void writeDoubleMatrix(MemoryStream stream, double[][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (double[] doubleArr in value)
			{
				writeDoubleArray(stream, doubleArr);
			}
		}

        /// <summary>
        /// Reads the outer length, then one double array per row, with -1 rows coming back as null.
        /// </summary>
        private static double[][] readDoubleMatrix(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            double[][] array = new double[valueLength][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readDoubleArray(stream);
            }
            
            return array;
        }

		/// <summary>
		/// Wraps writeDoubleMatrix with one more length prefix; the 4D writer nests this in turn.
		/// </summary>
		private static void writeDouble3DArray(MemoryStream stream, double[][][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (double[][] double3dArr in value)
			{
				writeDoubleMatrix(stream, double3dArr);
			}
		}

        private static double[][][] readDouble3DArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            double[][][] array = new double[valueLength][][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readDoubleMatrix(stream);
            }
            
            return array;
        }

		/// <summary>
		/// Outermost level of the double nesting: its length, then each 3D block in order.
		/// </summary>
		private static void writeDouble4DArray(MemoryStream stream, double[][][][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (double[][][] double4dArr in value)
			{
				writeDouble3DArray(stream, double4dArr);
			}
		}

        private static double[][][][] readDouble4DArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            double[][][][] array = new double[valueLength][][][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readDouble3DArray(stream);
            }
            
            return array;
        }

		/// <summary>
		/// Writes the length and then the raw bytes unchanged, because single bytes have no order
		/// to reverse.
		/// </summary>
		private static void writeByteArray(MemoryStream stream, byte[] value)
		{
			int length = value.Length;
			writeInt(stream, length);
			stream.Write(value, 0, length);
		}

        /// <summary>
        /// Accepts -1 as null like the other array readers, then copies valueLength bytes straight
        /// from the stream.
        /// </summary>
        private static byte[] readByteArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);

            if (valueLength == -1)
                return null;

            byte[] array = new byte[valueLength];
            stream.Read(array, 0, valueLength);
            return array;
        }

		/// <summary>
		/// Four bytes per element, each reversed the same way as in writeFloat.
		/// </summary>
		private static void writeFloatArray(MemoryStream stream, float[] value)
		{
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			float tmp;
			
			foreach (float d in value)
			{
				tmp = d;
				writeFloat(stream, tmp);
			}
		}

        private static float[] readFloatArray(MemoryStream stream)
        {
            int valueLength = readInt(stream);

            if (valueLength == -1)
                return null;

            float[] array = new float[valueLength];

            for (int index = 0; index < array.Length; index++)
            {
                array[index] = readFloat(stream);
            }

            return array;
        }

		private static void writeFloatMatrix(MemoryStream stream, float[][] value)
		{
			
			if (value == null)
			{
				writeInt(stream, - 1);
				return ;
			}
			
			writeInt(stream, value.Length);
			
			foreach (float[] floatArr in value)
			{
				writeFloatArray(stream, floatArr);
			}
		}

        /// <summary>
        /// Reads the outer length, then one float array per row, with -1 rows coming back as null.
        /// </summary>
        private static float[][] readFloatMatrix(MemoryStream stream)
        {
            int valueLength = readInt(stream);
            
            if (valueLength == -1)
                return null;
            
            float[][] array = new float[valueLength][];
            
            for (int index = 0; index < array.Length; index ++)
            {
                array[index] = readFloatArray(stream);
            }
            
            return array;
        }

		/// <summary>
		/// Sends the reference as ModelID, a fixed 1 byte, then ObjectID: nine bytes in all, with
		/// no type information beyond the entry's code.
		/// </summary>
		private static void writeModelEntity(MemoryStream stream, PrimitiveModelEntityImpl primitiveModelEntity)
		{
			writeInt(stream, primitiveModelEntity.ModelID);
			stream.WriteByte(1);
			writeInt(stream, primitiveModelEntity.ObjectID);
		}
	}
}
