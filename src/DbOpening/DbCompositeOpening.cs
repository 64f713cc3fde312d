/*
 * Describes an opening made of several member openings held in a list. The cut-size text joins the
 * members' own texts, while the opening-size text comes from this object's single profile.
 */
using SeltaZo.Assist;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using WelviVio.Revit;
using SeltaZo.DataEnum;
using SeltaZo.OpeningEX;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using HYOpeningCreate.Public;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WGkqoiJqJFXJubfZhO;

namespace SeltaZo.DbOpening
{
    /// <summary>
    ///     复合类洞口，由多个单项洞口组成
    /// </summary>
    public abstract class DbCompositeOpening : DbFamilyOpening
    {
        /// <summary>
        /// The member openings, read in list order by GetCutSize. The list must be assigned before
        /// GetCutSize is called.
        /// </summary>
        public List<DbOpeningBase> m_lstDbFamilyOpening;

        /// <summary>
        /// Concatenates each member's cut size, inserting the separator only between items. Three
        /// members give "a", separator, "b", separator, "c", and an empty list gives an empty
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCutSize(bool bIsFeet)
        {
            string strSize = string.Empty;

            for(int ii=0; ii< m_lstDbFamilyOpening.Count; ii++)
            {
                strSize += m_lstDbFamilyOpening[ii].GetCutSize(bIsFeet);
                if(ii != m_lstDbFamilyOpening.Count - 1)
                    strSize += w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6184);

            }
            return strSize;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetOpeningSize(bool bIsFeet, EHostObject eHostObject)
        {
            return m_profile.GetOpeningSize(bIsFeet, eHostObject);
        }
        /// <summary>
        /// An empty hook that derived composites override to fill their data from points and the
        /// document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void GetCompositeOpeningData(List<XYZ> lstPt, Document doc) { }
    }
}
