/*
 * Keeps the labels for each concrete cut-object kind in one static string array, ending with an
 * entry that selects all kinds.
 */
using Autodesk.Revit.DB;

namespace SeltaZo.DataEnum
{
    /// <summary>
    /// 开洞具体类型
    /// </summary>
    public class StrCutObj
    {
        public static string[] m_strCutObj = { "实体矩形墙", "矩形墙", "矩形梁", "圆管", "风管圆", "风管方", "电缆桥架方", "电缆桥架圆", "桥架槽式（通气立管对应）","给排水_多段立管圆", "给排水_多段立管方" , "给排水_多段立管方", "全部" };
    }
}
