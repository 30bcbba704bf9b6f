/*
 * Reads the display units of a Revit document and turns them into short unit strings for length
 * and angle, plus a metric or imperial culture. UpdateDocumentUnitSettings stores all three in
 * static properties, and GetCurrentUnitForSAT reads the stored culture. That property therefore
 * reflects only the last document passed to the update. Until the first update it reports "mm",
 * because the culture property starts at its default value, Metric. Each lookup catches any
 * exception, logs it through AssocHandler.Logger if one is set, and returns its starting default.
 */
using Autodesk.Revit.DB;
using LiveLinkForRevitUtils.AssocHandling;
using System;

namespace LiveLinkForRevitUtils
{
    public class UnitHandler
    {
        public enum DisplayCulture
        {
            Metric,
            Imperial
        }

        /// <summary>
        /// Static state shared by all callers; the unit strings are null until
        /// UpdateDocumentUnitSettings runs.
        /// </summary>
        public static string CurrentRennetorDocumentLengthUnit { get; set; }
        public static string CurrentRennetorDocumentAngleUnit { get; set; }
        public static DisplayCulture CurrentDisplayCulture { get; set; }

        /// <summary>
        /// Each of the three reads queries the document's units on its own, and none depends on
        /// another's result.
        /// </summary>
        public static void UpdateDocumentUnitSettings(Document document)
        {
            CurrentRennetorDocumentLengthUnit = GetRennetorDocumentLengthUnit(document);
            CurrentRennetorDocumentAngleUnit = GetRennetorDocumentAngleUnit(document);
            CurrentDisplayCulture = GetDisplayCulture(document);
        }
        /// <summary>
        /// Only two outputs are possible: a metric document in meters still gives "mm", and a
        /// document in decimal feet gives "in".
        /// </summary>
        public static string GetCurrentUnitForSAT
        {
            get
            {
                if (CurrentDisplayCulture == DisplayCulture.Metric)
                {
                    return "mm";
                }
                else
                {
                    return "in";
                }
            }
        }

        /// <summary>
        /// Only the four feet and inch display units listed below map to Imperial. Every other
        /// unit, and any failure, leaves the result at Metric.
        /// </summary>
        public static DisplayCulture GetDisplayCulture(Document document)
        {
            var returnCulture = DisplayCulture.Metric;

            try
            {
                var formatOptions = document.GetUnits().GetFormatOptions(global::Autodesk.Revit.DB.UnitType.UT_Length);
                var displayUnitType = formatOptions.DisplayUnits;

                switch (displayUnitType)
                {
                    case DisplayUnitType.DUT_DECIMAL_INCHES:
                        returnCulture = DisplayCulture.Imperial;
                        break;
                    case DisplayUnitType.DUT_DECIMAL_FEET:
                        returnCulture = DisplayCulture.Imperial;
                        break;
                    case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                        returnCulture = DisplayCulture.Imperial;
                        break;
                    case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                        returnCulture = DisplayCulture.Imperial;
                        break;
                    default:
                        break;
                }

            }
            catch (Exception e)
            {
                // The logger is optional, so exceptions are swallowed silently when it is null.
                if (AssocHandler.Logger != null)
                {
                    AssocHandler.Logger.LogException(e);
                }
            }

            return returnCulture;
        }

        /// <summary>
        /// Starts from "mm", which is returned unchanged if reading the format options throws.
        /// DUT_UNDEFINED and any unit not listed give an empty string instead.
        /// </summary>
        private static string GetRennetorDocumentLengthUnit(Document document)
        {
            string returnValue = "mm";
            try
            {
                var formatOptions = document.GetUnits().GetFormatOptions(global::Autodesk.Revit.DB.UnitType.UT_Length);
                DisplayUnitType displayUnitType = formatOptions.DisplayUnits;

                switch (displayUnitType)
                {
                    case DisplayUnitType.DUT_UNDEFINED:
                        returnValue = String.Empty;
                        break;
                    case DisplayUnitType.DUT_METERS:
                        returnValue = "m";
                        break;
                    case DisplayUnitType.DUT_CENTIMETERS:
                        returnValue = "cm";
                        break;
                    case DisplayUnitType.DUT_MILLIMETERS:
                        returnValue = "mm";
                        break;
                    case DisplayUnitType.DUT_DECIMAL_FEET:
                        returnValue = "ft";
                        break;
                    case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                        returnValue = "ft";
                        break;
                    case DisplayUnitType.DUT_DECIMAL_INCHES:
                        returnValue = "in";
                        break;
                    case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                        returnValue = "in";
                        break;
                    // Meters-and-centimeters display is reported by its larger unit, "m".
                    case DisplayUnitType.DUT_METERS_CENTIMETERS:
                        returnValue = "m";
                        break;
                    default:
                        // Decimeters are recognized inside the default branch and give "dm"; any
                        // other unhandled unit falls through to an empty string.
                        if (displayUnitType == DisplayUnitType.DUT_DECIMETERS)
                        {
                            returnValue = "dm";
                            break;
                        }
                        returnValue = String.Empty;
                        break;
                }
            }
            catch (Exception e)
            {
                if (AssocHandler.Logger != null)
                {
                    AssocHandler.Logger.LogException(e);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Only radians are distinguished, so any other angle display unit yields "deg".
        /// </summary>
        private static string GetRennetorDocumentAngleUnit(Document document)

        {
            string returnValue = "deg";
            try
            {
                var formatOptions = document.GetUnits().GetFormatOptions(global::Autodesk.Revit.DB.UnitType.UT_Angle);
                var displayUnitType = formatOptions.DisplayUnits;

                if (displayUnitType == DisplayUnitType.DUT_RADIANS)
                {
                    returnValue = "rad";
                }
            }
            catch (Exception e)
            {
                if (AssocHandler.Logger != null)
                {
                    AssocHandler.Logger.LogException(e);
                } 
            }

            return returnValue;
        }
    }
}
