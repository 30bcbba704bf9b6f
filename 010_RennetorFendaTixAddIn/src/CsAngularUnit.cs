/*
 * Names two angular units, deg as 0 and rad as 1.
 */
namespace Rennetor.FendaTix.AddIn
{
    public enum CsAngularUnit
    {
        deg = 0,
        rad = 1
    }
}
