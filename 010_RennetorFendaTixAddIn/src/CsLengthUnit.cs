/*
 * Lists length units with fixed integer values: metric multiples of the meter run in descending
 * size from yottameter at 0 through meter at 10 to yoctometer at 20, followed by inch-based,
 * imperial and other units from 21 to 28.
 */
namespace Rennetor.FendaTix.AddIn
{
    public enum CsLengthUnit
    {
        yottameter = 0,
        zettameter = 1,
        exameter = 2,
        petameter = 3,
        terameter = 4,
        gigameter = 5,
        megameter = 6,
        kilometer = 7,
        hectometer = 8,
        decameter = 9,
        meter = 10,
        decimeter = 11,
        centimeter = 12,
        millimeter = 13,
        micrometer = 14,
        nanometer = 15,
        picometer = 16,
        femtometer = 17,
        attometer = 18,
        zeptometer = 19,
        yoctometer = 20,
        inch = 21,
        milliinch = 22,
        microinch = 23,
        foot = 24,
        mile = 25,
        nautimile = 26,
        yard = 27,
        angstrom = 28
    }
}
