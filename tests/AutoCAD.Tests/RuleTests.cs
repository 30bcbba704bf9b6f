/*
 * These tests check the add-in's unit and expression helpers without a drawing. They cover angle
 * notations, the mapping of unit names, rounding in any culture, turning updated values into
 * expressions in each parameter's angular unit, and comparing part numbers.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using Rennetor.LiveLink.AutoCAD.Loader;
using Xunit;

public class RuleTests
{
    [Fact]
    public void AnglesConvertBetweenDecimalDegreesAndDegreesMinutesSeconds()
    {
        var converter = new MeasurementUnitConverter();
        // Worked example: 30 + 15/60 + 36/3600 = 30 + 0.25 + 0.01 = 30.26.
        Assert.Equal("30.26", converter.ConvertToDecimalDegrees("30d15'36\""));
        Assert.Equal("30", converter.ConvertToDecimalDegrees("30"));
        // The seconds may be left out, and the sign applies to the whole value: -(10 + 0.25).
        Assert.Equal("-10.25", converter.ConvertToDecimalDegrees("-10d15"));
        // The 0.5 of a degree becomes 30 minutes and 0 seconds.
        Assert.Equal("12d30'0\"", converter.ConvertToDegreesMinutesSeconds("12.5"));
        Assert.Equal("mm", converter.ConvertToRennetorLengthUnit("Millimeters"));
        // The unit name is matched case-sensitively, so lowercase yields an empty string.
        Assert.Equal(string.Empty, converter.ConvertToRennetorLengthUnit("millimeters"));
    }

    [Fact]
    public void RoundedValuesReadTheDecimalPointInAnyCulture()
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The value is rounded to four decimals, and the text must keep a decimal point under
            // German formatting.
            Assert.Equal("12.3457", new ParameterConverter().ToParameterEntityList(new[] { "l" }, new[] { "12.34567" })[0].RoundedExpression);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void NewExpressionsTakeTheAngularUnitOfTheDrawingParameter()
    {
        var current = new IParameterEntity[]
        {
            new ConstraintParameter { Name = "r", AutocadUnit = "radians", AutocadExpression = "1r" },
            new ConstraintParameter { Name = "s", AutocadUnit = "surveyors units", AutocadExpression = "N45dE" },
            new ConstraintParameter { Name = "l", AutocadUnit = "Millimeters", AutocadExpression = "10" }
        };
        // The three values are all plain decimals; each is turned into an expression according to
        // the current parameter with the same name.
        var updates = new ParameterConverter().ToParameterEntityList(new[] { "r", "s", "l" }, new[] { "0.5", "30.5", "12" });
        var result = new ParameterConverter().ToAutocadExpression(current, updates).ToDictionary(x => x.Name, x => x.AutocadExpression);
        // A radian parameter keeps its r suffix.
        Assert.Equal("0.5r", result["r"]);
        // A surveyor's bearing keeps its N and E letters around the new angle, and 30.5 becomes
        // 30d30'0".
        Assert.Equal("N30d30'0\"E", result["s"]);
        // A length parameter takes the number unchanged.
        Assert.Equal("12", result["l"]);
    }

    [Fact]
    public void PartNumbersCompareTheUpdateDecimalAndThePatch()
    {
        var comparer = new PartNumberComparer();
        // 6.2 is greater than 6.1 after "Update".
        Assert.Equal("4.3a Update 6.2", comparer.Max("4.3a Update 6.1", "4.3a Update 6.2"));
        // With equal updates, the patch number decides.
        Assert.Equal("4.3a Update 6.2 Patch 2", comparer.Max("4.3a Update 6.2 Patch 1", "4.3a Update 6.2 Patch 2"));
    }
}
