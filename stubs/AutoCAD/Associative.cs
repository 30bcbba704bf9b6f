// Stand-in for the AutoCAD .NET API, associative framework in Autodesk.AutoCAD.DatabaseServices: the network of
// a space, its variables (name, expression, value) and 2D constraint groups whose dimensional constraints hang
// on variables through value dependencies. Written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AssocNetwork : DBObject
    {
        private readonly ObjectIdCollection _Actions = new ObjectIdCollection();

        public ObjectIdCollection GetActions { get { return _Actions; } }

        public void AddAction(ObjectId actionId, bool alsoSetAsDatabaseOwner)
        {
            _Actions.Add(actionId);
            if (alsoSetAsDatabaseOwner) actionId._Object.OwnerId = ObjectId;
        }

        /// <summary>
        /// The network kept under the key in the extension dictionary of the owner; made there when asked to
        /// and missing, else ObjectId.Null.
        /// </summary>
        public static ObjectId GetInstanceFromObject(ObjectId owner, bool createIfDoesNotExist, bool addToTopLevelNetwork, string dictionaryKey)
        {
            // The addToTopLevelNetwork argument is ignored here; in AutoCAD a newly made network
            // is also added to the database's top-level network when it is true.
            var ownerObject = owner._Object;
            if (ownerObject.ExtensionDictionary.IsNull)
            {
                if (!createIfDoesNotExist) return ObjectId.Null;
                ownerObject.CreateExtensionDictionary();
            }
            var dictionary = (DBDictionary)ownerObject.ExtensionDictionary._Object;
            if (dictionary.Contains(dictionaryKey)) return dictionary.GetAt(dictionaryKey);
            if (!createIfDoesNotExist) return ObjectId.Null;
            return dictionary.SetAt(dictionaryKey, new AssocNetwork());
        }
    }

    public class AssocVariable : DBObject
    {
        public string Name { get; private set; }

        public string Expression { get; private set; }

        public ResultBuffer Value { get; set; }

        public void SetName(string newName, bool updateReferencingExpressions)
        {
            // Only the name changes: updateReferencingExpressions is ignored, whereas AutoCAD
            // rewrites expressions that refer to the old name when it is true.
            Name = newName;
        }

        public void SetExpression(string newExpression, string evaluatorId, bool checkForCyclicalDependencies, bool updateDependentActions, ref string errorMessage, bool silentMode)
        {
            // The expression is stored unchecked, with no parsing and no cycle check, and
            // errorMessage is left as given; the other arguments are ignored.
            Expression = newExpression;
        }

        private static readonly Regex _DegreesMinutesSeconds = new Regex("^(?<from>[NS]?)(?<d>[-+]?[0-9.]+)d(?<m>[0-9.]+)'(?<s>[0-9.E+-]+)\"(?<to>[EW]?)$");

        /// <summary>
        /// Evaluates a number, or an angle in a notation the add-in writes: radians (0.5r), gradians (50g),
        /// degrees-minutes-seconds (45d30'0", the sign taking the whole angle) and surveyor's bearings (N45d0'0"E, as
        /// the direction counterclockwise from east); angles come out in degrees. Anything else is an invalid expression.
        /// </summary>
        public void EvaluateExpression(ref ResultBuffer value)
        {
            double number, minutes, seconds;
            // Unlike AutoCAD, which evaluates operators, functions and references to other
            // variables, this stub reads only a lone number or angle literal, so an expression
            // such as d1*2 throws InvalidExpression.
            var expression = Expression.Trim();
            var unit = expression.Length > 1 ? expression[expression.Length - 1] : ' ';
            var angle = _DegreesMinutesSeconds.Match(expression);
            if (angle.Success && angle.Groups["from"].Length == angle.Groups["to"].Length && Parse(angle.Groups["d"].Value, out number)
                && Parse(angle.Groups["m"].Value, out minutes) && Parse(angle.Groups["s"].Value, out seconds))
            {
                number = (angle.Groups["d"].Value.StartsWith("-") ? -1 : 1) * (Math.Abs(number) + minutes / 60 + seconds / 3600);
                if (angle.Groups["from"].Value == "N") number = angle.Groups["to"].Value == "E" ? 90 - number : 90 + number;
                if (angle.Groups["from"].Value == "S") number = angle.Groups["to"].Value == "E" ? 270 + number : 270 - number;
            }
            else if ((unit == 'r' || unit == 'g') && Parse(expression.Substring(0, expression.Length - 1), out number))
            {
                number *= unit == 'r' ? 180 / Math.PI : 0.9;
            }
            else if (!Parse(expression, out number))
            {
                throw new AcException(ErrorStatus.InvalidExpression);
            }
            value = new ResultBuffer(new TypedValue((int)DxfCode.Real, number));
        }

        private static bool Parse(string text, out double number)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }

    public class AssocDependency : DBObject
    {
        public ObjectId DependentOnObject { get; private set; }

        public void AttachToObject(ObjectId objectId)
        {
            DependentOnObject = objectId;
        }
    }

    public class AssocValueDependency : AssocDependency { }

    public class AssocGeomDependency : AssocDependency { }

    public class ConstrainedGeometry
    {
        public ConstrainedGeometry(ObjectId geomDependencyId)
        {
            GeomDependencyId = geomDependencyId;
        }

        public ObjectId GeomDependencyId { get; private set; }
    }

    /// <summary>A dimensional constraint whose value comes from a variable through its value dependency.</summary>
    public class ExplicitConstraint
    {
        private readonly ConstrainedGeometry[] _Geometries;

        internal ExplicitConstraint(ObjectId valueDependencyId, ConstrainedGeometry[] geometries)
        {
            ValueDependencyId = valueDependencyId;
            _Geometries = geometries;
        }

        public ObjectId ValueDependencyId { get; private set; }

        public ConstrainedGeometry[] ConnectedGeometries { get { return (ConstrainedGeometry[])_Geometries.Clone(); } }

        public virtual bool IsAngular { get { return false; } }
    }

    public class DistanceConstraint : ExplicitConstraint
    {
        internal DistanceConstraint(ObjectId valueDependencyId, ConstrainedGeometry[] geometries) : base(valueDependencyId, geometries) { }
    }

    public class AngleConstraint : ExplicitConstraint
    {
        internal AngleConstraint(ObjectId valueDependencyId, ConstrainedGeometry[] geometries) : base(valueDependencyId, geometries) { }

        public override bool IsAngular { get { return true; } }
    }

    public class Assoc2dConstraintGroup : DBObject
    {
        private readonly List<ExplicitConstraint> _Constraints = new List<ExplicitConstraint>();

        public ExplicitConstraint[] Constraints { get { return _Constraints.ToArray(); } }

        public void AddDistanceConstraint(ObjectId valueDependencyId, params ConstrainedGeometry[] geometries)
        {
            _Constraints.Add(new DistanceConstraint(valueDependencyId, geometries));
        }

        public void AddAngleConstraint(ObjectId valueDependencyId, params ConstrainedGeometry[] geometries)
        {
            _Constraints.Add(new AngleConstraint(valueDependencyId, geometries));
        }
    }
}
