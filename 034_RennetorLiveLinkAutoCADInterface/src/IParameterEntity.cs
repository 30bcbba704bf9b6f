/*
 * A drawing parameter that pairs its AutoCAD expression and unit with the matching Rennetor name,
 * expression and unit. It also carries the identity and sync-tag fields inherited from
 * IDrawingEntity.
 */
namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IParameterEntity : IDrawingEntity
    {
        string AutocadExpression { get; set; }
        string AutocadUnit { get; set; }
        string RennetorExpression { get; set; }
        string RennetorName { get; set; }
        /// <summary>
        /// Two separate flags: one for whether the parameter can be chosen for transfer, one for
        /// whether it is chosen.
        /// </summary>
        bool IsSelectedForTransfer { get; set; }
        bool IsSelectableForTransfer { get; set; }
        bool IsUserParameter { get; set; }
        string Name { get; set; }
        string NominalValue { get; set; }
        string ParameterType { get; set; }
        string RennetorUnit { get; set; }
        string RoundedExpression { get; set; }

    }
}
