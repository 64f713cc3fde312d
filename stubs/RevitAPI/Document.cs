// Stand-in for Revit's API (Autodesk.Revit.DB), which needs Revit itself: a document that keeps
// its elements, transactions as Revit's, element collectors and the creation methods that the
// project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly List<Element> m_elements = new List<Element>();
        private long m_nextId = 1;

        /// <summary>
        /// Revit gives a document no public constructor; here a new, empty one is made directly.
        /// </summary>
        public Document()
        {
            Create = new Creation.Document(this);
        }

        public Creation.Document Create { get; }

        internal Transaction OpenTransaction { get; set; }
        internal List<Element> Elements => m_elements;

        public Element GetElement(ElementId id) => m_elements.FirstOrDefault(e => e.Id.Equals(id));

        public Element GetElement(string uniqueId) => m_elements.FirstOrDefault(e => e.UniqueId == uniqueId);

        /// <summary>
        /// Loads the family file as a family named after the file, holding one type of that name;
        /// false when the file does not exist.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            CheckModifiable();
            family = null;
            if (!File.Exists(filename))
            {
                return false;
            }
            family = new Family(this, Path.GetFileNameWithoutExtension(filename));
            return true;
        }

        internal void Add(Element element)
        {
            CheckModifiable();
            element.Id = new ElementId(m_nextId++);
            // The UniqueId here is a bare GUID string, while Revit's is a GUID followed by a dash
            // and the element id in hexadecimal.
            element.UniqueId = Guid.NewGuid().ToString();
            m_elements.Add(element);
        }

        internal void CheckModifiable()
        {
            if (OpenTransaction == null)
            {
                throw new InvalidOperationException("The document is modified outside a transaction.");
            }
        }
    }

    public class Transaction
    {
        private readonly Document m_document;
        private int m_elementCountAtStart;
        private bool m_bStarted;

        public Transaction(Document document, string name)
        {
            m_document = document;
        }

        /// <summary>
        /// Start and Commit return nothing here, whereas Revit's return a TransactionStatus.
        /// </summary>
        public void Start()
        {
            if (m_document.OpenTransaction != null)
            {
                throw new InvalidOperationException("Another transaction is already open.");
            }
            m_document.OpenTransaction = this;
            m_elementCountAtStart = m_document.Elements.Count;
            m_bStarted = true;
        }

        /// <summary>
        /// True once Start has succeeded, also after the transaction has ended.
        /// </summary>
        public bool HasStarted() => m_bStarted;

        public void Commit()
        {
            if (m_document.OpenTransaction != this)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            m_document.OpenTransaction = null;
        }

        /// <summary>
        /// Drops the elements created since Start; throws, as Revit does, when this transaction
        /// is not open.
        /// </summary>
        public void RollBack()
        {
            if (m_document.OpenTransaction != this)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            m_document.Elements.RemoveRange(m_elementCountAtStart, m_document.Elements.Count - m_elementCountAtStart);
            m_document.OpenTransaction = null;
        }
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Levels = -2000240
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory m_category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            m_category = category;
        }

        public override bool PassesFilter(Element element) => element.BuiltInCategory == m_category;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> m_elements;

        /// <summary>
        /// Enumerating a collector with no filter gives every element here; Revit throws instead
        /// until a filter is applied.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            m_elements = document.Elements;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_elements = m_elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            m_elements = m_elements.Where(filter.PassesFilter);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            m_elements = m_elements.Where(e => !(e is ElementType));
            return this;
        }

        public IList<Element> ToElements() => m_elements.ToList();

        public IEnumerator<Element> GetEnumerator() => m_elements.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Only an element with a point location can be rotated here; for any other, the cast gives
        /// null and the call throws, whereas Revit also rotates curve-based elements.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            document.CheckModifiable();
            (document.GetElement(elementId).Location as LocationPoint).Rotate(axis, angle);
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly DB.Document m_document;

        internal Document(DB.Document document)
        {
            m_document = document;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            if (!symbol.IsActive)
            {
                throw new InvalidOperationException("The family type is not active.");
            }
            return new FamilyInstance(m_document, symbol, host, level, location);
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            if (elementIds.Count == 0 || elementIds.Any(id => m_document.GetElement(id) == null))
            {
                throw new ArgumentException("A group needs existing members.");
            }
            return new Group(m_document, elementIds);
        }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            if (!curve.LiesIn(sketchPlane.GetPlane()))
            {
                throw new ArgumentException("The curve is not in the sketch plane.");
            }
            return new ModelCurve(m_document, curve);
        }
    }
}
