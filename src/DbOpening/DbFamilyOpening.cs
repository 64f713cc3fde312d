using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace SeltaZo.DbOpening
{
    /// <summary>
    /// Opening placed as an instance of a loaded family.
    /// </summary>
    public abstract class DbFamilyOpening : DbOpeningBase
    {
        //族名称
        protected string m_strFamilyName;

        public void SetFamilyName(string strFamilyName)
        {
            m_strFamilyName = strFamilyName;
        }

        /// <summary>
        /// Gets the family's type: from the family of that name when the document holds it, else
        /// from Family/&lt;name&gt;.rfa beside this assembly, loaded in its own transaction.
        /// </summary>
        public virtual bool LoadOpeningFamily(Document doc, ref FamilySymbol familySymbol)
        {
            Family family = new FilteredElementCollector(doc).OfClass(typeof(Family))
                .Cast<Family>().FirstOrDefault(fa => fa.Name == m_strFamilyName);
            if (family == null)
            {
                string strPath = Path.Combine(Path.GetDirectoryName(typeof(DbFamilyOpening).Assembly.Location), "Family", m_strFamilyName + ".rfa");
                Transaction trans = new Transaction(doc, "载入族");
                trans.Start();
                if (!doc.LoadFamily(strPath, out family))
                {
                    trans.RollBack();
                    return false;
                }
                trans.Commit();
            }
            familySymbol = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
            return familySymbol != null;
        }

        public virtual bool IsNeedCreateFamily()
        {
            return false;
        }
    }
}
