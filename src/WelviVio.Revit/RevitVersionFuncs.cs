using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    /// <summary>
    /// Revit calls whose form differs between versions.
    /// </summary>
    public static class RevitVersionFuncs
    {
        public static Plane CreatePlanByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }
    }
}
