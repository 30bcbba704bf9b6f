/*
 * Translates AutoCAD unit settings into the unit symbols the simulation side uses, and converts
 * angles between decimal degrees and a text form marked with d, ' and ". GetAutocadAngularUnit
 * turns a numeric angular-unit code into a name, and those names are exactly the inputs
 * ConvertToRennetorAngularUnit recognises, so the output of the first can be passed straight to
 * the second. The unit methods never throw on unknown input: they return an empty string, while
 * known units with no counterpart map to "undefined". Every unit lookup is written to the shared
 * operations log.
 */
using System;
using System.Globalization;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class MeasurementUnitConverter
    {
        private readonly IOperationsLog _OperationsLog = OperationsLog.Instance;

        /// <summary>
        /// Codes 0 to 4 map to names; any other code, negative ones included, leaves the result
        /// empty. The name is logged before it is returned.
        /// </summary>
        public string GetAutocadAngularUnit(Int32 aunits)
        {
            var angularUnit = String.Empty;
            switch (aunits)
            {
                case 0:
                    angularUnit = "decimal degrees";
                    break;
                case 1:
                    angularUnit = "degrees-minutes-seconds";
                    break;
                case 2:
                    angularUnit = "gradians";
                    break;
                case 3:
                    angularUnit = "radians";
                    break;
                case 4:
                    angularUnit = "surveyors units";
                    break;
            }
            this._OperationsLog.AddToLog(String.Format("MeasurementUnitConverter.GetAutocadAngularUnit, param unit {0}", angularUnit));
            return angularUnit;
        }

        /// <summary>
        /// Exact, case-sensitive match on the unit name. A null or unrecognised name matches no
        /// case and returns an empty string, while the listed units with no counterpart, and the
        /// empty string itself, return "undefined". For example, "Millimeters" gives "mm" but
        /// "millimeters" gives an empty string.
        /// </summary>
        public string ConvertToRennetorLengthUnit(string unit)
        {
            var rennetorUnit = string.Empty;
            this._OperationsLog.AddToLog(String.Format("MeasurementUnitConverter.ConvertToRennetorLengthUnit, param unit {0}", unit));
            switch (unit)
            {
                case "Angstroms":
                    rennetorUnit = "Å";
                    break;
                case "Centimeters":
                    rennetorUnit = "cm";
                    break;
                case "Decimeters":
                    rennetorUnit = "dm";
                    break;
                case "Dekameters":
                    rennetorUnit = "dkm";
                    break;
                case "Feet":
                    rennetorUnit = "ft";
                    break;
                case "Gigameters":
                    rennetorUnit = "Gm";
                    break;
                case "Hectometers":
                    rennetorUnit = "hm";
                    break;
                case "Inches":
                    rennetorUnit = "in";
                    break;
                case "Kilometers":
                    rennetorUnit = "km";
                    break;
                case "Meters":
                    rennetorUnit = "m";
                    break;
                case "MicroInches":
                    rennetorUnit = "uin";
                    break;
                case "Microns":
                    rennetorUnit = "um";
                    break;
                case "Miles":
                    rennetorUnit = "mi";
                    break;
                case "Millimeters":
                    rennetorUnit = "mm";
                    break;
                case "Nanometers":
                    rennetorUnit = "nm";
                    break;
                case "Yards":
                    rennetorUnit = "yd";
                    break;
                case "Mils":
                    rennetorUnit = "mil";
                    break;
                case "Undefined":
                case "undefined":
                case "Astronomical":
                case "LightYears":
                case "Parsecs":
                case "":
                    rennetorUnit = "undefined";
                    break;
            }
            var debugMsg = string.IsNullOrEmpty(rennetorUnit) ? String.Format("MeasurementUnitConverter.ConvertToRennetorLengthUnit, {0} not supported by RENNETOR, returning undefined", unit) : String.Format("MeasurementUnitConverter.ConvertToRennetorLengthUnit, result {0}", rennetorUnit);
            this._OperationsLog.AddToLog(debugMsg);
            return rennetorUnit;
        }

        /// <summary>
        /// Both degree formats share "deg" since they differ only in how the angle is written;
        /// gradians and surveyor units become "undefined", and anything else, null included,
        /// returns an empty string.
        /// </summary>
        public string ConvertToRennetorAngularUnit(string unit)
        {
            var rennetorUnit = string.Empty;
            switch (unit)
            {
                case "decimal degrees":
                case "degrees-minutes-seconds":
                    rennetorUnit = "deg";
                    break;
                case "radians":
                    rennetorUnit = "rad";
                    break;
                case "surveyors units":
                case "gradians":
                    rennetorUnit = "undefined";
                    break;
            }
            this._OperationsLog.AddToLog(String.Format("MeasurementUnitConverter.ConvertToRennetorAngularUnit, param unit {0}", rennetorUnit));
            return rennetorUnit;
        }

        /// <summary>
        /// Splits the text on each marker in turn and sums degrees + minutes/60 + seconds/3600,
        /// returning the result as invariant-culture text. For example, 30d15'36" splits into 30,
        /// 15 and 36, giving 30 + 0.25 + 0.01 = 30.26. A minus sign before the degrees applies to
        /// the whole angle, so -10d15'0" gives -10.25. A piece that fails to parse counts as 0
        /// instead of failing the call.
        /// </summary>
        public string ConvertToDecimalDegrees(string degreesMinutesSeconds)
        {
            double degrees = 0.0;
            double minutes = 0.0;
            double seconds = 0.0;

            // Split always returns at least one element, so allValues[0] exists even for an empty
            // string; a null argument throws here.
            string[] allValues = degreesMinutesSeconds.Split('d');
            double testForErrorNumbers;

            if (allValues.Length > 0)
            {
                if (double.TryParse(allValues[0], out testForErrorNumbers))
                {
                    degrees = testForErrorNumbers;
                }
            }

            // Picks the text after the d marker when there is one, and otherwise, unless the whole
            // text is a plain degree value, falls back to the first piece.
            int index = 0;
            if (allValues.Length > 1)
            {
                index = 1;
            }
            else if (double.TryParse(allValues[0], out testForErrorNumbers))
            {
                return degrees.ToString(CultureInfo.InvariantCulture);
            }

            string[] minutesAndSeconds = allValues[index].Split('\'');

            if (double.TryParse(minutesAndSeconds[0], out testForErrorNumbers))
            {
                minutes = testForErrorNumbers;
            }

            double sign = allValues[0].Trim().StartsWith("-") ? -1 : 1;
            index = 0;
            if (minutesAndSeconds.Length > 1)
            {
                index = 1;
            }
            else if (double.TryParse(minutesAndSeconds[0], out testForErrorNumbers))
            {
                return (sign * (Math.Abs(degrees) + minutes / 60)).ToString(CultureInfo.InvariantCulture);
            }
            // Same fallback for seconds: the text after the ' marker, or the first piece if there
            // is none. Taking element 0 drops the closing " and anything after it.
            string[] secondsFinal = minutesAndSeconds[index].Split('"');

            if (double.TryParse(secondsFinal[0], out testForErrorNumbers))
            {
                seconds = testForErrorNumbers;
            }

            double finalDecimalDegree = sign * (Math.Abs(degrees) + minutes / 60 + seconds / 3600);

            return finalDecimalDegree.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Works as the inverse of ConvertToDecimalDegrees. The fractional degrees times 60 give
        /// minutes, and the fractional minutes times 60 give seconds, which keep their fraction
        /// while degrees and minutes are whole. For example, "12.5" gives 0.5 × 60 = 30 minutes and
        /// 0 seconds, so 12d30'0". A negative angle is split by its size and written with one
        /// minus sign in front, so -20.25 gives -20d15'0". Input is parsed with the invariant
        /// culture, and text that does not parse returns an empty string.
        /// </summary>
        public string ConvertToDegreesMinutesSeconds(string decimalDegrees)
        {
            double degrees;
            var conversionStatus = Double.TryParse(decimalDegrees, NumberStyles.Number, CultureInfo.InvariantCulture, out degrees);
            if (!conversionStatus)
            {
                return String.Empty;
            }
            string sign = degrees < 0 ? "-" : String.Empty;
            degrees = Math.Abs(degrees);
            double minutes = (degrees - Math.Truncate(degrees)) * 60;
            double seconds = (minutes - Math.Truncate(minutes)) * 60;
            double valueDegrees = Math.Truncate(degrees);
            minutes = Math.Truncate(minutes);
            string dms = String.Format("{0}{1}d{2}'{3}\"", sign, valueDegrees.ToString(), minutes.ToString(), seconds.ToString());
            return dms;
        }
    }
}
