using Autodesk.Revit.DB;
using SeltaZo.DbOpening;

namespace HYOpeningCreate.Public
{
    /// <summary>
    /// Finds the family type that an opening is placed with.
    /// </summary>
    public class FamilySymbolOperator
    {
        private Document m_doc;
        private DbFamilyOpening m_opening;
        private FamilySymbol m_familySymbol;

        public FamilySymbolOperator(Document doc, DbFamilyOpening opening)
        {
            m_doc = doc;
            m_opening = opening;
        }

        /// <summary>
        /// Gets the type through the opening's own family loading; false when there is none.
        /// </summary>
        public bool DoCalculate()
        {
            return m_opening.LoadOpeningFamily(m_doc, ref m_familySymbol) && m_familySymbol != null;
        }

        public FamilySymbol GetFamilySymble()
        {
            return m_familySymbol;
        }
    }
}
