/*
 * Formats doubles as short decimal or scientific strings for display and input fields, and decodes
 * packed precision-format integers. A format packs the digit count in its low four bits and an
 * exponent-display flag in expFormatMask. It also holds a two-bit notation field (automatic,
 * decimal or scientific) and a flag that turns input formatting off. parsePrecisionFormat resolves
 * that value, falling back to preferences, and formatInputString applies it through formatDouble,
 * removeZerosFromE and toUnicodeSuperscript.
 */
using System;
using System.Text;

namespace IxteTia.Util
{
  public class ParseUtil
  {
    private const String DecimalFormat = "0.######";
    public const int inputPrecisionMask = 0xf;

    public const int expFormatMask = 0x10;
    private const int noInputFormattingMask = 0x80;
    public const int notationMask = 0x60;
    public const int automaticNotation = 0x20;
    public const int decimalNotation = 0x40;
    public const int scientificNotation = notationMask;

    /// <summary>
    /// When exponent lies outside [negExponent, posExponent], the value is reduced to a mantissa,
    /// and callers append the exponent. Example: 1.2345e12 with exponent 12, precision 3 and
    /// posExponent 10 rounds 1.2345e15 and divides by 1e15, giving "1.2345". Example: 0.000123 with
    /// exponent -4, precision 3 and negExponent -3 rounds 1230 and divides by 1e3, giving "1.23".
    /// </summary>
    public static string labelString(double number, int exponent, int precision, int negExponent, int posExponent)
    {
      if (Double.IsNaN(number)) return "NaN";
      if (Double.IsPositiveInfinity(number)) return "Inf";
      if (Double.IsNegativeInfinity(number)) return "-Inf";

      bool isNeg = number < 0;
      String result;
      if(isNeg)
        number = -number;

      if(exponent < negExponent)
        precision += Math.Abs(exponent);
      double numOut = Math.Round(number * Math.Pow(10, precision));
      if(exponent > posExponent || exponent < negExponent)
        precision += exponent;
      double finalOutValue = numOut / Math.Pow(10, precision);
      if (isNeg)
        finalOutValue = -finalOutValue;
      result = finalOutValue.ToString(DecimalFormat);
      // A small negative value that rounds to zero prints as "-0", which is reported as "0".
      if (result == "-0")
        return "0";
      else return result;
    }

    public static String formatDouble(double number, int negExp, int posExp, int precision)
    {
      if (Math.Abs(number) < Double.NegativeInfinity || number == 0)
        return "0";
      // Magnitudes above about 1.8e305 become "Inf" or "-Inf" by sign.
      if (Math.Abs(number) > 1.7976931348623156e+305)
      {
        if (number < 0) return "-Inf";
        return "Inf";
      }
      int exponent = getExponent(number);

      String strExp = "";
      // An exponent suffix such as "E12" or "E-4" is added only outside [negExp, posExp], which
      // matches the mantissa labelString produces for the same bounds.
      if (exponent < negExp || exponent > posExp)
      {
        if (!Double.IsNaN(number) && Math.Abs(exponent) < Int32.MaxValue)
        {
          strExp = "E" + exponent;
        }
      }

      return labelString(number, exponent, precision, negExp, posExp) + strExp;
    }

    public static int getExponent(double number)
    {
      // Computes floor(log10|x|): 0.05 gives -2 and 12345 gives 4. Zero gives 0.
      double dbl = Math.Abs(number);
      if (dbl != 0)
        return (int)Math.Floor(Math.Log10(dbl));
      else
        return 0;
    }

    public static string formatDouble(double d, int prec)
    {
      return formatDouble(d, prec, 0);
    }

    public static string formatDouble(double d, int prec, int notation)
    {      
      if (d == double.PositiveInfinity)
      {
        return "Inf";
      }
      else if (d == double.NegativeInfinity)
      {
        return "-Inf";
      }
      else if (Double.IsNaN(d))
      {
        return "NaN";
      }

      // With d 12345 and prec 3, "E2" gives "1.23E+004" and the cleanup gives "1.23E4". An
      // exponent of zero keeps "E0".
      String sE = d.ToString("E" + (prec - 1));
      sE = sE.Replace("E-0", "E-");
      sE = sE.Replace("E+", "E");
      sE = System.Text.RegularExpressions.Regex.Replace(sE, "E0+", "E0");
      if (!sE.EndsWith("E0"))
        sE = sE.Replace("E0", "E");

      int e = getExponent(d);
      // Decimal places are prec - e - 1, but never below 0, so 12.345 with prec 3 gives "12.3" and
      // 12345 gives "12345".
      String sF = d.ToString("F" + Math.Max(0, prec - e - 1));

      if (notation == decimalNotation)
      {
        return sF;
      }
      if (notation == scientificNotation)
      {
        return sE;
      }
      // Automatic notation picks the scientific form when e ≥ prec or when it is shorter, as 12345
      // with prec 3 does.
      if (e >= prec || sE.Length < sF.Length)
        return sE;
      else
        return sF;
    }

    public static string formatDouble(double d, int prec, bool trim)
    {
      string s = formatDouble(d, prec);
      if (trim)
      {
        // Trailing zeros are removed from the mantissa of scientific text ("1.000E4" becomes
        // "1E4") or from the fraction of decimal text ("12.000" becomes "12").
        s = removeTrailingZeros(s, s.Contains("E") || s.Contains("e"));
        s = s.Trim();
      }
      return s;
    }

    private static string removeTrailingZeros(string s, bool isScientific)
    {
      if (isScientific)
      {
        s = System.Text.RegularExpressions.Regex.Replace(s, "0+[Ee]", "E").Replace(".E", "E");
      }
      else if (s.IndexOf(".") > 0)
      {
        s = System.Text.RegularExpressions.Regex.Replace(s, "0+$", "");
        if (s.EndsWith("."))
          s = s.Substring(0, s.Length - 1);
      }
      return s;
    }

    public static string inputFormattedString(string strVal, double number, int precision)
    {
      int negExp = -precision;
      int posExp = 10;

      // An e or E after the first character keeps the typed exponent and the letter case of "e",
      // so "1.5e3" for 1500 at precision 3 yields "1.5e3". Int32.Parse throws if the text after
      // the marker is not an integer.
      int nE = strVal.IndexOf("e");
      int nUpperE = strVal.IndexOf("E");

      int expIdx = Math.Max(nE, nUpperE);
      String final;
      if (expIdx > 0)
      {
        posExp = 0;
        negExp = 0;
        int exp = Int32.Parse(strVal.Substring(expIdx + 1));
        String expChar = (nE > 0) ? "e" : "E";

        final = labelString(number, exp, precision, negExp, posExp) + expChar + exp;
      }
      else
        final = formatDouble(number, negExp, posExp, precision);
      Double r;
      // A result that does not parse back as a double falls back to the original input text.
      if (Double.TryParse(final, out r))
        return final;
      else
        return strVal;
    }

    public static String formatInputString(String inputString, Double d, int precisionFormat)
    {
      // For example, 0x43 selects three digits in decimal notation, and 0x73 selects scientific
      // notation with superscript exponent output.
      int level = precisionFormat & inputPrecisionMask;
      bool exponentFormat;
      int exponent;
      int notation = (precisionFormat & notationMask);

      exponentFormat = (precisionFormat & expFormatMask) > 0;
      exponent = getExponent(d);

      String finalformattedString;

      if (notation > 0)
      {
        if (Double.IsNaN(d)) return "NaN";
        if (Double.IsPositiveInfinity(d)) return "Inf";
        if (Double.IsNegativeInfinity(d)) return "-Inf";

        switch (notation)
        {
          case decimalNotation:
            finalformattedString = ParseUtil.formatDouble(d, level, notation);
            break;
          case automaticNotation:
          case scientificNotation:
            finalformattedString = removeZerosFromE(ParseUtil.formatDouble(d, level, notation));
            break;
          default:
            return inputString;
        }
        // Parsing is checked on the plain string, before any superscript conversion.
        if (Double.TryParse(finalformattedString, out d))
        {
          if (!exponentFormat)
            return finalformattedString;
          else
            return toUnicodeSuperscript(finalformattedString);
        }
        else
          return inputString;
      }
      else
      {
        finalformattedString = inputFormattedString(inputString, d, level);
      }
      return finalformattedString;
    }

    public static int parsePrecisionFormat(int fieldPrecisionFormat)
    {
      int stdprecision;
      bool openSuccessful =
        Int32.TryParse(Rennetor.Util.Preferences.GetInstance ().Get("general.precision.input"), out stdprecision);
      if (openSuccessful)
      {
        return parsePrecisionFormat(fieldPrecisionFormat,
          Rennetor.Util.Preferences.GetInstance().GetBoolean("general.precision.inputactive"), stdprecision);
      }
      else
        return -1;
    }

    public static int parsePrecisionFormat(int fieldPrecisionFormat, bool prefActive, int prefPrecision)
    {
      // A negative field value uses the preference precision's low four bits when the preference
      // is active, and -1 otherwise. The noInputFormattingMask flag also gives -1, and any other
      // value passes through unchanged.
      if (fieldPrecisionFormat < 0)
      {
        if (prefActive)
        {
          return prefPrecision & inputPrecisionMask;
        }
        else
          return -1;
      }
      if ((fieldPrecisionFormat & noInputFormattingMask) > 0)
      {
        return -1;
      }
      else {
        return fieldPrecisionFormat;
      }
    }

    /// <summary>
    /// Drops zeros that directly follow E or its sign, so "1.5E-04" becomes "1.5E-4". If only zeros
    /// follow, one "0" is put back, so "1E+00" becomes "1E+0". A comma or any other character ends
    /// the exponent.
    /// </summary>
    public static String removeZerosFromE(String number)
    {
      StringBuilder newNumber = new StringBuilder();
      bool foundE = false;

      foreach (char currentChar in number.ToCharArray())
      {
        switch (currentChar)
        {
          case ',':
            foundE = false;
            break;
          case '0':
            if(foundE)
              continue;
            break;
          case '-':
          case '+':
            break;
          case 'e':
          case 'E':
            foundE = true;
            break;
          default:
            foundE = false;
            break;
        }
        newNumber.Append(currentChar);
      }
      if (foundE) newNumber.Append("0");
      return newNumber.ToString();
    }

    /// <summary>
    /// Replaces e or E by "·10" and shifts the exponent characters after it. '+' is dropped and '-'
    /// becomes U+207B. '1' becomes U+00B9, while '2' and '3' add 0x80 (the value of
    /// noInputFormattingMask) and the other digits add 0x2040. So "1.5E-4" ends in U+207B followed
    /// by U+2074. Characters before the marker are unchanged.
    /// </summary>
    public static String toUnicodeSuperscript(String number)
    {
      const char exponent = 'e';
      const char subscript = '-';
      const char oneOne = '\u00b9';
      const char superSub = '\u207b';
      const string graphicalMultiplySign = "·10";

      bool foundE = false;
      StringBuilder newNumber = new StringBuilder();

      foreach (char currentChar in number.ToCharArray())
      {
        char replaceChar = currentChar;
        switch (currentChar)
        {
          case exponent:
          case 'E':
            newNumber.Append(graphicalMultiplySign);
            foundE = true;
            continue;
          case '1':
            if (foundE)
              replaceChar = oneOne;
            break;
          case '2':
          case '3':
            if (foundE)
              replaceChar = (char)(noInputFormattingMask + replaceChar);
            break;
          case '0':
          case '4':
          case '5':
          case '6':
          case '7':
          case '8':
          case '9':
            if (foundE)
              replaceChar = (char)(0x2040 + replaceChar);
            break;
          case '+':
            if (foundE)
              continue;
            break;
          case subscript:
            if (foundE)
              replaceChar = superSub;
            break;
          case ',':
          case '.':
          case '/':
            foundE = false;
            break;
          default:
            foundE = false;
            break;
        }
        newNumber.Append(replaceChar);
      }
      return newNumber.ToString();
    }
  }
}
