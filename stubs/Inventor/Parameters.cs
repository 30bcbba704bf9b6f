// Stand-in for the Inventor API (COM interop, namespace Inventor): model and user parameters with expressions
// and units, and the units of measure. Values are kept in database units (cm, rad) as the add-ins expect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Inventor
{
    public class Parameters : InventorCollection<Parameter>
    {
        readonly Document document;

        internal Parameters(Document document)
        {
            this.document = document;
            ModelParameters = new ModelParameters(this);
            UserParameters = new UserParameters(this);
        }

        internal Document Document { get { return document; } }
        public ModelParameters ModelParameters { get; private set; }
        public UserParameters UserParameters { get; private set; }

        internal T Add<T>(T parameter) where T : Parameter
        {
            if (Items.Any(p => p.Name == parameter.Name))
            {
                throw new ArgumentException("Parameter name already used: " + parameter.Name);
            }
            AddItem(parameter);
            return parameter;
        }
    }

    /// <summary>Base of the model and the user parameters: the document's parameters of one kind.</summary>
    public class ParametersOfKind<T> : InventorCollection<T> where T : Parameter
    {
        readonly Parameters owner;
        readonly Func<Parameters, string, string, T> create;

        internal ParametersOfKind(Parameters owner, Func<Parameters, string, string, T> create)
        {
            this.owner = owner;
            this.create = create;
        }

        public T this[string name] { get { return (T)owner.Items.First(p => p is T && p.Name == name); } }

        /// <summary>Adds a parameter; for model parameters this is the host's part (one a feature or sketch dimension of the model creates).</summary>
        public T AddByExpression(string Name, string Expression, object Units)
        {
            T parameter = owner.Add(create(owner, Name, UnitsOfMeasure.UnitName(Units)));
            parameter.Expression = Expression;
            AddItem(parameter);
            return parameter;
        }
    }

    public class ModelParameters : ParametersOfKind<ModelParameter>
    {
        internal ModelParameters(Parameters owner) : base(owner, (o, name, units) => new ModelParameter(o, name, units)) { }
    }

    public class UserParameters : ParametersOfKind<UserParameter>
    {
        internal UserParameters(Parameters owner) : base(owner, (o, name, units) => new UserParameter(o, name, units)) { }
    }

    public class ParametersEnumerator : InventorCollection<Parameter>
    {
        internal ParametersEnumerator(IEnumerable<Parameter> items) : base(items) { }
    }

    public class Parameter
    {
        static readonly Regex NumberWithUnit = new Regex(@"^\s*([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*([A-Za-z]*)\s*$");

        readonly Parameters owner;
        string expression;

        internal Parameter(Parameters owner, string name, string units)
        {
            this.owner = owner;
            Name = name;
            Units = units;
        }

        /// <summary>
        /// Renaming is not checked here, unlike Inventor, which refuses a name that another
        /// parameter already uses; in this stub only Parameters.Add rejects a duplicate name.
        /// </summary>
        public string Name { get; set; }
        public string Units { get; private set; }
        public double _Value { get; private set; }
        public object Parent { get { return owner.Document; } }

        /// <summary>Parameters whose expression names this one.</summary>
        public ParametersEnumerator Dependents
        {
            get { return new ParametersEnumerator(owner.Items.Where(p => p != this && p.expression != null && Regex.IsMatch(p.expression, @"\b" + Regex.Escape(Name) + @"\b"))); }
        }

        /// <summary>A number with an optional unit ("30 mm", "2.5"), or the name of another parameter of the document.
        /// Anything else is refused, as the host refuses an expression it cannot evaluate.</summary>
        public string Expression
        {
            get { return expression; }
            set
            {
                double newValue;
                // Only a plain number with an optional unit or a bare parameter name is accepted
                // here; Inventor also evaluates arithmetic and functions, such as "d0 * 2", which
                // this stub refuses with an ArgumentException.
                Match match = NumberWithUnit.Match(value ?? "");
                if (match.Success)
                {
                    string unit = match.Groups[2].Value.Length == 0 ? Units : match.Groups[2].Value;
                    newValue = UnitsOfMeasure.ToDatabase(double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), unit, Units);
                }
                else
                {
                    Parameter other = owner.Items.FirstOrDefault(p => p != this && p.Name == (value ?? "").Trim());
                    if (other == null)
                    {
                        throw new ArgumentException("Cannot evaluate the expression " + value);
                    }
                    // The other parameter's value is copied once. Inventor re-evaluates a
                    // referencing expression when the named parameter changes, but here this value
                    // stays as it was when the expression was set.
                    newValue = other._Value;
                }
                string oldExpression = expression;
                double oldValue = _Value;
                owner.Document.Application.TransactionManager.RecordUndo(() => { expression = oldExpression; _Value = oldValue; });
                expression = value;
                _Value = newValue;
                owner.Document.Dirty = true;
            }
        }
    }

    public class ModelParameter : Parameter
    {
        internal ModelParameter(Parameters owner, string name, string units) : base(owner, name, units) { }
    }

    public class UserParameter : Parameter
    {
        internal UserParameter(Parameters owner, string name, string units) : base(owner, name, units) { }
    }

    /// <summary>Unit names and conversions. Database units: cm for length, rad for angle.</summary>
    public class UnitsOfMeasure
    {
        static readonly Dictionary<string, double> Factors = new Dictionary<string, double>
        {
            { "mm", 0.1 }, { "cm", 1 }, { "m", 100 }, { "in", 2.54 }, { "ft", 30.48 }, { "micron", 1e-4 }, { "um", 1e-4 },
            { "yd", 91.44 }, { "mi", 160934.4 }, { "deg", Math.PI / 180 }, { "rad", 1 }, { "ul", 1 },
        };

        static readonly Dictionary<UnitsTypeEnum, string> Names = new Dictionary<UnitsTypeEnum, string>
        {
            { UnitsTypeEnum.kMillimeterLengthUnits, "mm" }, { UnitsTypeEnum.kCentimeterLengthUnits, "cm" },
            { UnitsTypeEnum.kMeterLengthUnits, "m" }, { UnitsTypeEnum.kInchLengthUnits, "in" },
            { UnitsTypeEnum.kFootLengthUnits, "ft" }, { UnitsTypeEnum.kMicronLengthUnits, "micron" },
            { UnitsTypeEnum.kYardLengthUnits, "yd" }, { UnitsTypeEnum.kMileLengthUnits, "mi" },
            { UnitsTypeEnum.kDegreeAngleUnits, "deg" }, { UnitsTypeEnum.kRadianAngleUnits, "rad" },
            { UnitsTypeEnum.kUnitlessUnits, "ul" },
        };

        public UnitsOfMeasure()
        {
            LengthUnits = UnitsTypeEnum.kMillimeterLengthUnits;
            AngleUnits = UnitsTypeEnum.kDegreeAngleUnits;
        }

        public UnitsTypeEnum LengthUnits { get; set; }
        public UnitsTypeEnum AngleUnits { get; set; }

        internal static string UnitName(object units)
        {
            return units is UnitsTypeEnum ? Names[(UnitsTypeEnum)units] : (string)units;
        }

        static double Factor(string unit)
        {
            double factor;
            if (!Factors.TryGetValue(unit, out factor))
            {
                throw new ArgumentException("Unknown unit " + unit);
            }
            return factor;
        }

        internal static double ToDatabase(double value, string unit, string parameterUnit)
        {
            if (Factor(unit) != 0 && Kind(unit) != Kind(parameterUnit))
            {
                throw new ArgumentException("Unit " + unit + " does not fit " + parameterUnit);
            }
            return value * Factor(unit);
        }

        static string Kind(string unit) { return unit == "deg" || unit == "rad" ? "angle" : unit == "ul" ? "unitless" : "length"; }

        public string GetStringFromType(UnitsTypeEnum UnitsType) { return Names[UnitsType]; }

        public double ConvertUnits(double Value, object InputUnitsSpecifier, object OutputUnitsSpecifier)
        {
            return Value * Factor(UnitName(InputUnitsSpecifier)) / Factor(UnitName(OutputUnitsSpecifier));
        }

        public string GetPreciseStringFromValue(double Value, object UnitsSpecifier)
        {
            string unit = UnitName(UnitsSpecifier);
            return (Value / Factor(unit)).ToString("G12", CultureInfo.InvariantCulture) + " " + unit;
        }

        public string GetStringFromValue(double Value, object UnitsSpecifier)
        {
            string unit = UnitName(UnitsSpecifier);
            return (Value / Factor(unit)).ToString("0.000", CultureInfo.InvariantCulture) + " " + unit;
        }
    }
}
