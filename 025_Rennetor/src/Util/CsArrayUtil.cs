/*
 * Converts primitive arrays to other element types or to strings, and compares objects deeply.
 * DeepEquals recurses through enumerables and passes each leaf value to GetBaseType, which maps
 * the runtime type name onto BASETYPE to choose the typed comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rennetor.Util
{
	public class CsArrayUtil
	{

        /// <summary>
        /// Member names match Type.Name upper-cased, e.g. Int32 becomes INT32; any other type maps
        /// to NOTSUPPORTED.
        /// </summary>
        public enum BASETYPE { BOOL, BOOLEAN, BYTE, CHAR, DOUBLE, INT, INT32, INT64, LONG, SINGLE, STRING, NOTSUPPORTED }

        public static float[] toFloat(double[] xDbl)
        {
            float[] xFloat = new float[xDbl.Length];
            for (int i = 0; i < xDbl.Length; i++)
            {
                // Narrowing cast: digits beyond float precision are lost, and values outside the
                // float range become infinity.
                xFloat[i] = (float)xDbl[i];
            }
            return xFloat;
        }


        public static string[] toString(int[] xInt)
        {
            string[] strVec = new string[xInt.Length];
            for (int i = 0; i < xInt.Length; i++)
            {
                strVec[i] = xInt[i].ToString();
            }
            return strVec;
        }

        public static string[] toString(bool[] xInt)
        {
            string[] strVec = new string[xInt.Length];
            for (int i = 0; i < xInt.Length; i++)
            {
                // Lower-cases bool.ToString, so true gives "true" rather than "True".
                strVec[i] = xInt[i].ToString().ToLower();
            }
            return strVec;
        }

        public static string[] toString(double[] xDouble)
        {
          string[] strVec = new string[xDouble.Length];
            for (int i = 0; i < xDouble.Length; i++)
            {
                // Invariant culture keeps a dot as the decimal separator, e.g. 1.5 becomes "1.5"
                // whatever the system locale.
                strVec[i] = xDouble[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return strVec;
        }

		public static int[] toInt(string[] xStr)
		{
			int[] intVec = new int[xStr.Length];
			// int.Parse throws on any entry that is not an integer, so one bad string fails the
			// whole conversion.
			for (int i = 0; i < intVec.Length; i++)
				intVec[i] = int.Parse(xStr[i]);
			return intVec;
		}

		public static bool DeepEquals(Object obj1, Object obj2)
		{
			// check null
			if (obj1 == null && obj2 == null)
				return true;
			if (obj1 == null || obj2 == null)
				return false;

			// Check equal fullnames (incl. namespace)
			if (!obj1.GetType().FullName.Equals(obj2.GetType().FullName))
				return false;

			String name = obj1.GetType().Name;

			// Any type whose short name starts with "List", such as List`1 for List<T>, throws
			// before any comparison.
			if (name.StartsWith("List"))
			{
				throw new NotImplementedException("DeepEquals comparison for list objects is not supported.");
			}

			// A string is itself IEnumerable, so it is compared here before the enumerable branch
			// would walk it char by char.
			BASETYPE baseType = GetBaseType(obj1);
			// special case - don't treat strings as arrays
			if (baseType == BASETYPE.STRING && name.IndexOf('[') == -1)
				return ((String)obj1).Equals((String)obj2);

			// added support for enumerable objects
			if (obj1 is IEnumerable)
			{
				IEnumerable v1 = obj1 as IEnumerable;
				IEnumerable v2 = obj2 as IEnumerable;
				// Walks obj2 in step with obj1, recursing per element; lengths must match, e.g.
				// {1,2} against {1,2,3} matches twice, then the final MoveNext still succeeds, so
				// the result is false.
				IEnumerator e2 = v2.GetEnumerator();
				e2.Reset();
				bool b = true;
				foreach (Object o1 in v1)
				{
					if (!e2.MoveNext())
						return false;
					b &= DeepEquals(o1, e2.Current);
					if (!b)
						return false;
				}
				return !e2.MoveNext();
			}

			// Leaf values are unboxed to their own type and compared; two double NaN values
			// compare unequal, and a type such as decimal reaches the default and throws.
			switch (baseType)
			{
				case BASETYPE.BYTE:
					return ((Byte)obj1) == ((Byte)obj2);
				case BASETYPE.CHAR:
					return ((char)obj1) == ((char)obj2);
				case BASETYPE.BOOL:
				case BASETYPE.BOOLEAN:
					return ((bool)obj1) == ((bool)obj2);
				case BASETYPE.INT:
				case BASETYPE.INT32:
					return ((int)obj1) == ((int)obj2);
				case BASETYPE.INT64:
					return ((long)obj1) == ((long)obj2);
				case BASETYPE.LONG:
					return ((long)obj1) == ((long)obj2);
				case BASETYPE.DOUBLE:
					return ((double)obj1) == ((double)obj2);
				case BASETYPE.SINGLE:
					return ((float)obj1) == ((float)obj2);

				default:
					throw new NotImplementedException("DeepEquals method not supported for basic type " + name + ".");
			}
		}

		private static BASETYPE GetBaseType(Object obj)
		{
			String name = obj.GetType().Name.ToUpperInvariant();
            if (!Enum.IsDefined(typeof(BASETYPE), name))
            {
                return BASETYPE.NOTSUPPORTED;
            }
            return (BASETYPE)Enum.Parse(typeof(BASETYPE), name);
		}
	}

}
