/*
 * Keeps the host-opening kind labels in one static string array, ending with an entry that selects
 * every kind.
 */
using Autodesk.Revit.DB;

namespace SeltaZo.DataEnum
{
    /// <summary>
    /// 开洞主体
    /// </summary>
    public class StrHostObj
    {
        public static string[] m_strHostObj = { "实体矩形墙(主体内预留孔洞)", "修改墙(附着式)", "实体矩形墙(切割)", "圆形墙(附着式)", "多段立管(切割)", "全部" };
    }
}
