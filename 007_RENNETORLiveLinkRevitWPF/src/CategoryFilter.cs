/*
 * Names the three category choices a filter can take: all, furniture or lighting fixtures.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using System.Runtime.CompilerServices;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public enum CategoryFilter
    {
        All,
        Furniture,
        LightingFixtures
    }
}
