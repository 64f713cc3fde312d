using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    /// <summary>
    /// Element helpers shared by the openings.
    /// </summary>
    public static class UnifiedModified
    {
        /// <summary>
        /// Activates the family type so that instances of it can be placed; needs an open
        /// transaction when the type is not active yet.
        /// </summary>
        public static void ActivateFamilySymbol(this FamilySymbol symbol)
        {
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
        }

        /// <summary>
        /// The element's parameter of that name, or null.
        /// </summary>
        public static Parameter GetParameter(this Element elem, string strName)
        {
            return elem.LookupParameter(strName);
        }
    }
}
