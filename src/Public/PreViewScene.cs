using Autodesk.Revit.DB;

namespace SeltaZo.Public
{
    /// <summary>
    /// Where and how an opening preview is drawn.
    /// </summary>
    public class PreViewScene
    {
        public Document m_doc;
        //预览线离主体表面的距离(英尺)
        public double m_offset;
        //预览线线型，为空时用默认线型
        public ElementId m_modelLineElemId;
    }
}
