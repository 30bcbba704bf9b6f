/*
 * Gives the name of the property a lambda such as (vm => vm.Levels) reads, for change notifications.
 */
using System;
using System.Linq.Expressions;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public static class MemberInfoUtility
    {
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> propertyExpression)
        {
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }
    }
}
