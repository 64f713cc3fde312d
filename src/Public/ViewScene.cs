using Autodesk.Revit.DB;

namespace SeltaZo.Public
{
    /// <summary>
    /// Views in which an opening is placed.
    /// </summary>
    public class ViewScene
    {
        //洞口所在二维视图
        public View m_viewOpening2D;
    }
}
