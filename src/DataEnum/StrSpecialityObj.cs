/*
 * Keeps the architecture, structure, HVAC and plumbing discipline labels, plus an entry for all,
 * in one static array.
 */
using Autodesk.Revit.DB;

namespace SeltaZo.DataEnum
{
    /// <summary>
    /// 开洞主体专业类型
    /// </summary>
    public class StrSpecialityObj
    {
        public static string[] m_strSpecialityObj = {"建筑", "结构", "暖通", "给排水", "全部"};
    }
}
