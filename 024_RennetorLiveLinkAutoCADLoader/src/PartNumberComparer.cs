/*
 * Orders version strings such as 4.3, 4.3a or 4.3a Update 6.2 Patch 1 by parsing each into a tuple
 * of major, minor, letter, update and build, then comparing the tuples field by field.
 * ConvertToNumber does the parsing with the Set helpers, and both Compare overloads and Max go
 * through it. Parts that don't fit a known shape become zero or empty instead of failing.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text.RegularExpressions;

	public class PartNumberComparer : IComparer<string>
	{
		public string Max(string a, string b)
		{
			var n1 = ConvertToNumber(a);
			var n2 = ConvertToNumber(b);

			var compare = Compare(n1, n2);

			// Compare returns only -1, 0 or 1, so a tie returns a.
			if (compare == -1)
			{
				return b;
			}
			else
			{
				return a;
			}
		}

		public int Compare(Tuple<int, int, string, decimal, int> a, Tuple<int, int, string, decimal, int> b)
		{
			if (a.Item1 > b.Item1)
			{
				return 1;
			}
			else if (a.Item1 < b.Item1)
			{
				return -1;
			}

			if (a.Item2 > b.Item2)
			{
				return 1;
			}
			else if (a.Item2 < b.Item2)
			{
				return -1;
			}

			// The comparison is ordinal and ignores case, so an empty letter sorts before any
			// letter: 4.3 < 4.3a < 4.3B.
			if (string.Compare(a.Item3, b.Item3, CultureInfo.InvariantCulture, CompareOptions.OrdinalIgnoreCase) > 0)
			{
				return 1;
			}
			else if (string.Compare(a.Item3, b.Item3, CultureInfo.InvariantCulture, CompareOptions.OrdinalIgnoreCase) < 0)
			{
				return -1;
			}

			if (a.Item4 > b.Item4)
			{
				return 1;
			}
			else if (a.Item4 < b.Item4)
			{
				return -1;
			}

			if (a.Item5 > b.Item5)
			{
				return 1;
			}
			else if (a.Item5 < b.Item5)
			{
				return -1;
			}

			return 0;
		}


		private int SetMinor(string[] minorsplit)
		{
			var mreg = new Regex(@"(?<number>\d+)(?<letter>[a-zA-Z]?)");

			// Only the first word is read; for "3a" the number group is "3", so the minor is 3.
			var mmatch = mreg.Match(minorsplit[0]);
			var minor = 0;
			var miout = int.TryParse(mmatch.Groups["number"].Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out minor);

			if (!miout)
			{
				minor = 0;
			}

			return minor;
		}

		private string SetSubMinor(string[] minorsplit)
		{
			// The letter is required here, so a minor part with no trailing letter gives an empty
			// string.
			var mreg = new Regex(@"(?<number>\d+)(?<letter>[a-zA-Z])");

			var mmatch = mreg.Match(minorsplit[0]);
			var subminor = string.Empty;

			subminor = mmatch.Groups["letter"].Value;

			return subminor;
		}

		private decimal SetUpdate(string[] minorsplit)
		{
			var update = 0m;
			decimal.TryParse(minorsplit[2], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out update);

			return update;
		}


		public Tuple<int, int, string, decimal, int> ConvertToNumber(string a)
		{
			var result = default(Tuple<int, int, string, decimal, int>);

			var major = 0;
			var minor = 0;
			var subminor = string.Empty;
			var update = 0m;
			var build = 0;

			// Splits into at most two parts: for "4.3a Update 6.2 Patch 1", split[0] is "4" and
			// the rest, dots included, stays in split[1].
			var split = a.Split(new char[] { '.' }, 2);

			if (split.Count() > 0)
			{
				// A major part containing any non-digit leaves major at 0.
				if (split[0].All(char.IsDigit))
				{
					int.TryParse(split[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out major);
				}

				if (split.Count() > 1)
				{
					if (split[1].All(char.IsDigit))
					{
						int.TryParse(split[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out minor);
					}
					else
					{
						// 4.3a, split length == 1
						// 4.3a Update 6.2 Patch 1, split length == 5
						var minorsplit = split[1].Split(new char[] { ' ' });

						if (minorsplit.Count() > 0)
						{
							// Only one, three or five words are parsed; other word counts leave
							// minor, letter, update and build at their defaults. Tracing the
							// five-word example gives minor 3, letter a, update 6.2 and build 1.
							switch (minorsplit.Count())
							{
								case 0:
									{
										minor = 0;
									}
									break;
								case 1:
									{
										minor = SetMinor(minorsplit);
										subminor = SetSubMinor(minorsplit);
									}
									break;
								case 3:
									{
										minor = SetMinor(minorsplit);
										subminor = SetSubMinor(minorsplit);
										update = SetUpdate(minorsplit);
									}
									break;
								case 5:
									{
										minor = SetMinor(minorsplit);

										subminor = SetSubMinor(minorsplit);

										update = SetUpdate(minorsplit);

										build = 0;

										var tempBuild = 0;
										var buildVal = int.TryParse(minorsplit[4], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out tempBuild);

										if (buildVal)
										{
											build = tempBuild;
										}
									}
									break;
							}
						}
					}
				}
			}

			result = Tuple.Create(major, minor, subminor, update, build);

			return result;
		}

		public int Compare(string x, string y)
		{

			var n1 = ConvertToNumber(x);
			var n2 = ConvertToNumber(y);

			return Compare(n1, n2);
		}
	}
}
