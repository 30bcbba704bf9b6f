/*
 * Converts parameter data between the shared IParameterEntity shape and the concrete
 * ConstraintParameter type, and rewrites AutoCAD expressions for angle units. The list methods map
 * each entity through ToConstraintParameter, and ToParameterEntityList builds entities from
 * parallel name and value arrays. ToAutocadExpression pairs current parameters with updates by
 * name and rebuilds each matching update's AutocadExpression from its RennetorExpression, using
 * the unit recorded on the current entry. No state is kept between calls, apart from one
 * MeasurementUnitConverter created per ToAutocadExpression call.
 */
using System.Collections.Generic;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.Linq;
using System;
using System.Globalization;
using Rennetor.LiveLink.AutoCAD.Enums;
namespace Rennetor.LiveLink.AutoCAD.Common {
    public class ParameterConverter {

        /// <summary>
        /// Returns the same content as ToConstraintParameterList, typed as an enumerable; a null
        /// input entity yields a null element rather than being skipped.
        /// </summary>
        public IEnumerable<ConstraintParameter> ToConstraintParameterEnumerable(IEnumerable<IParameterEntity> entities) {
            var constraintParameters = new List<ConstraintParameter>();

            foreach (var item in entities) {
                constraintParameters.Add(this.ToConstraintParameter(item));
            }
            return constraintParameters;
        }

        /// <summary>
        /// Maps every entity in order; passing a null sequence throws at the foreach.
        /// </summary>
        public List<ConstraintParameter> ToConstraintParameterList(IEnumerable<IParameterEntity> entities) {
            var constraintParameters = new List<ConstraintParameter>();

            foreach (var item in entities) {
                constraintParameters.Add(this.ToConstraintParameter(item));
            }
            return constraintParameters;
        }

        /// <summary>
        /// Copies each field one by one and returns null for null input.
        /// </summary>
        public ConstraintParameter ToConstraintParameter(IParameterEntity entity) {
            ConstraintParameter newEntity = null;

            if (entity == null) {
                return newEntity;
            }

            newEntity = new ConstraintParameter()
            {
                RennetorName = entity.RennetorName,
                AutocadExpression = entity.AutocadExpression,
                RennetorExpression = entity.RennetorExpression,
                Handle = entity.Handle,
                HasExtensionDictionary = entity.HasExtensionDictionary,
                HasSynchronizationTag = entity.HasSynchronizationTag,
                IsSelectedForTransfer = entity.IsSelectedForTransfer,
                IsUserParameter = entity.IsUserParameter,
                Name = entity.Name,
                NominalValue = entity.NominalValue,
                ObjectId = entity.ObjectId,
                ParameterType = entity.ParameterType,
                SynchronizationVersion = entity.SynchronizationVersion,
                SyncId = entity.SyncId,
                AutocadUnit = entity.AutocadUnit,
                RennetorUnit = entity.RennetorUnit
            };
            // IsSelectableForTransfer is true only when RennetorExpression parses as a number
            // under the current culture, e.g. "12.5" gives true and "d1*2" gives false; the parsed
            // value itself is discarded.
            double previousNumericRennetorExpressionValue;
            newEntity.IsSelectableForTransfer = Double.TryParse(entity.RennetorExpression, out previousNumericRennetorExpressionValue);

            return newEntity;
        }

        /// <summary>
        /// Pairs names[i] with values[i]; a values array shorter than names throws
        /// IndexOutOfRangeException, and extra values are ignored.
        /// </summary>
        public List<IParameterEntity> ToParameterEntityList(string[] names, string[] values) {
            var lst = new List<IParameterEntity>();
            for (int i = 0; i < names.Length; i++) {
                double numericValue;
                // RoundedExpression parses with the invariant culture and rounds to four decimals,
                // e.g. "3.14159265" becomes "3.1416", while a non-numeric value such as "d1+2" is
                // kept unchanged.
                lst.Add(new ConstraintParameter()
                {
                    Name = names[i],
                    RennetorExpression = values[i],
                    AutocadExpression = values[i],
                    RoundedExpression = double.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue) ? Math.Round(numericValue, 4).ToString(CultureInfo.InvariantCulture) : values[i]
                });
            }
            return lst;
        }

        /// <summary>
        /// Returns every update, changed or not; only updates whose name matches a current entry in
        /// a handled unit and whose AutocadExpression is non-empty are rewritten.
        /// </summary>
        public List<IParameterEntity> ToAutocadExpression(IEnumerable<IParameterEntity> current, IEnumerable<IParameterEntity> updates) {
            // ToDictionary throws ArgumentException if two updates share a Name.
            Dictionary<string, IParameterEntity> updatesDictionary = updates.ToDictionary(x => x.Name, x => x);
            MeasurementUnitConverter muc = new MeasurementUnitConverter();

            // Units are compared in lower case, so a null AutocadUnit on any current entry throws
            // NullReferenceException; gradian values get a "g" suffix, e.g. "100" becomes "100g".
            var gradians = current.Where(x => x.AutocadUnit.ToLower().Equals("gradians")).Select(x => x);
            gradians.ToList().ForEach(x =>
            {
                if (updatesDictionary.ContainsKey(x.Name) && !String.IsNullOrEmpty(updatesDictionary[x.Name].AutocadExpression)) {
                    updatesDictionary[x.Name].AutocadExpression = String.Format("{0}g", updatesDictionary[x.Name].RennetorExpression);
                }
            });

            // Radian values get an "r" suffix, e.g. "1.5" becomes "1.5r".
            var radians = current.Where(x => x.AutocadUnit.ToLower().Equals("radians")).Select(x => x);
            radians.ToList().ForEach(x =>
            {
                if (updatesDictionary.ContainsKey(x.Name) && !String.IsNullOrEmpty(updatesDictionary[x.Name].AutocadExpression)) {
                    updatesDictionary[x.Name].AutocadExpression = String.Format("{0}r", updatesDictionary[x.Name].RennetorExpression);
                }
            });

            // For both degrees-minutes-seconds and surveyor's units, the text comes from
            // MeasurementUnitConverter.ConvertToDegreesMinutesSeconds.
            var decimalDegreesMinutesSeconds = current.Where(x => x.AutocadUnit.ToLower().Equals("degrees-minutes-seconds")).Select(x => x);
            decimalDegreesMinutesSeconds.ToList().ForEach(x =>
            {
                if (updatesDictionary.ContainsKey(x.Name) && !String.IsNullOrEmpty(updatesDictionary[x.Name].AutocadExpression)) {
                    updatesDictionary[x.Name].AutocadExpression = muc.ConvertToDegreesMinutesSeconds(updatesDictionary[x.Name].RennetorExpression);
                }
            });

            var surveyorUnits = current.Where(x => x.AutocadUnit.ToLower().Equals("surveyors units")).Select(x => x);
            surveyorUnits.ToList().ForEach(x =>
            {
                if (updatesDictionary.ContainsKey(x.Name) && !String.IsNullOrEmpty(updatesDictionary[x.Name].AutocadExpression)) {
                    updatesDictionary[x.Name].AutocadExpression = muc.ConvertToDegreesMinutesSeconds(updatesDictionary[x.Name].RennetorExpression);

                    // The bearing letters are taken from the current entry's expression, not the
                    // update's: the first letter is checked for N, W, E or S and copied as a
                    // prefix.
                    if (x.AutocadExpression.ToUpper().StartsWith("N")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("N{0}", updatesDictionary[x.Name].AutocadExpression);
                    } else if (x.AutocadExpression.ToUpper().StartsWith("W")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("W{0}", updatesDictionary[x.Name].AutocadExpression);
                    } else if (x.AutocadExpression.ToUpper().StartsWith("E")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("E{0}", updatesDictionary[x.Name].AutocadExpression);
                    } else if (x.AutocadExpression.ToUpper().StartsWith("S")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("S{0}", updatesDictionary[x.Name].AutocadExpression);
                    }

                    // The last letter is copied as a suffix, so a current expression such as
                    // "N45d0'0\"E" wraps the converted value in N and E.
                    if (x.AutocadExpression.ToUpper().EndsWith("N")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("{0}N", updatesDictionary[x.Name].AutocadExpression);
                    } else if (x.AutocadExpression.ToUpper().EndsWith("W")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("{0}W", updatesDictionary[x.Name].AutocadExpression);
                    } else if (x.AutocadExpression.ToUpper().EndsWith("E")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("{0}E", updatesDictionary[x.Name].AutocadExpression);
                    } else if (x.AutocadExpression.ToUpper().EndsWith("S")) {
                        updatesDictionary[x.Name].AutocadExpression = String.Format("{0}S", updatesDictionary[x.Name].AutocadExpression);
                    }
                }
            });

            return updatesDictionary.Values.ToList();
        }
    }
}
