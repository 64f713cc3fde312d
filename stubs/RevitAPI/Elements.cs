// Stand-in for Revit's API (Autodesk.Revit.DB), which needs Revit itself: the elements that the
// project and its host part use. An element joins its document when it is made, which needs an
// open transaction; the host part gives elements their parameters with AddParameter, while a
// family instance answers every parameter name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public record ElementId(long Value);

    public class Element
    {
        private readonly Dictionary<string, Parameter> m_parameters = new Dictionary<string, Parameter>();
        private readonly Dictionary<Guid, Entity> m_entities = new Dictionary<Guid, Entity>();

        /// <summary>
        /// Any code can make an element here with its constructor, which adds it to the document at
        /// once; Revit's elements have no public constructors and come from the API's create
        /// methods.
        /// </summary>
        public Element(Document document)
        {
            Document = document;
            document.Add(this);
        }

        public Document Document { get; }
        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public string Name { get; set; }
        public ElementId LevelId { get; set; }
        public Location Location { get; protected set; }

        internal virtual BuiltInCategory BuiltInCategory => BuiltInCategory.INVALID;

        /// <summary>
        /// Gives the element a parameter of that name: the host part's way to set up its elements.
        /// </summary>
        public Parameter AddParameter(string name)
        {
            Parameter parameter = new Parameter(this, name);
            m_parameters[name] = parameter;
            return parameter;
        }

        public virtual Parameter LookupParameter(string name) => m_parameters.GetValueOrDefault(name);

        public IList<Parameter> GetOrderedParameters() => m_parameters.Values.ToList();

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            m_entities[entity.Schema.GUID] = entity;
        }

        public Entity GetEntity(Schema schema) => m_entities.GetValueOrDefault(schema.GUID);
    }

    public class Definition
    {
        internal Definition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Parameter
    {
        private readonly Element m_element;
        private object m_value;

        internal Parameter(Element element, string name)
        {
            m_element = element;
            Definition = new Definition(name);
        }

        public Definition Definition { get; }

        public bool Set(double value) => SetValue(value);

        public bool Set(string value) => SetValue(value);

        public double AsDouble() => m_value is double d ? d : 0;

        public string AsString() => m_value as string;

        /// <summary>
        /// Gives the stored value as invariant text with no units, where Revit formats the value as
        /// it is displayed, in the document's units.
        /// </summary>
        public string AsValueString() => Convert.ToString(m_value, CultureInfo.InvariantCulture);

        private bool SetValue(object value)
        {
            m_element.Document.CheckModifiable();
            m_value = value;
            return true;
        }
    }

    public abstract class Location
    {
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; private set; }

        /// <summary>
        /// Angle in plan, counter-clockwise seen from above.
        /// </summary>
        public double Rotation { get; private set; }

        internal void Rotate(Line axis, double angle)
        {
            XYZ direction = axis.Direction;
            XYZ origin = axis.GetEndPoint(0);
            Point = origin + Transform.CreateRotation(direction, angle).OfVector(Point - origin);
            Rotation += angle * direction.Z;
        }
    }

    public class Level : Element
    {
        public Level(Document document, string name, double elevation) : base(document)
        {
            Name = name;
            Elevation = elevation;
        }

        public double Elevation { get; }

        internal override BuiltInCategory BuiltInCategory => BuiltInCategory.OST_Levels;
    }

    public class Wall : Element
    {
        public Wall(Document document, ElementId levelId) : base(document)
        {
            LevelId = levelId;
        }
    }

    public class Floor : Element
    {
        public Floor(Document document, ElementId levelId) : base(document)
        {
            LevelId = levelId;
        }
    }

    public class View : Element
    {
        public View(Document document) : base(document)
        {
        }
    }

    public class GraphicsStyle : Element
    {
        public GraphicsStyle(Document document, string name) : base(document)
        {
            Name = name;
        }
    }

    public class ElementType : Element
    {
        internal ElementType(Document document) : base(document)
        {
        }
    }

    public class Family : Element
    {
        private readonly FamilySymbol m_symbol;

        internal Family(Document document, string name) : base(document)
        {
            Name = name;
            m_symbol = new FamilySymbol(document, this);
        }

        /// <summary>
        /// A family here holds only the one symbol made with it, while a Revit family can hold many
        /// types.
        /// </summary>
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId> { m_symbol.Id };
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document document, Family family) : base(document)
        {
            Family = family;
            Name = family.Name;
        }

        public Family Family { get; }
        public bool IsActive { get; private set; }

        public void Activate()
        {
            Document.CheckModifiable();
            IsActive = true;
        }
    }

    public class FamilyInstance : Element
    {
        internal FamilyInstance(Document document, FamilySymbol symbol, Element host, Level level, XYZ location) : base(document)
        {
            Symbol = symbol;
            Host = host;
            LevelId = level?.Id;
            Location = new LocationPoint(location);
        }

        public FamilySymbol Symbol { get; }
        public Element Host { get; }

        /// <summary>
        /// A name the instance lacks is added here on lookup, so this never gives null; Revit's
        /// LookupParameter gives null when no parameter has that name.
        /// </summary>
        public override Parameter LookupParameter(string name) => base.LookupParameter(name) ?? AddParameter(name);
    }

    public class Group : Element
    {
        private readonly List<ElementId> m_memberIds;

        internal Group(Document document, IEnumerable<ElementId> memberIds) : base(document)
        {
            m_memberIds = memberIds.ToList();
        }

        public ICollection<ElementId> GetMemberIds() => m_memberIds.ToList();
    }

    public class SketchPlane : Element
    {
        private readonly Plane m_plane;

        private SketchPlane(Document document, Plane plane) : base(document)
        {
            m_plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document, plane);

        public Plane GetPlane() => m_plane;
    }

    public class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve) : base(document)
        {
            GeometryCurve = curve;
        }

        public Curve GeometryCurve { get; }
        public Element LineStyle { get; set; }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Element
    {
        public Pipe(Document document) : base(document)
        {
        }
    }
}
