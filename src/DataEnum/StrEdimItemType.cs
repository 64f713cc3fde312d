/*
 * Keeps the bottom, center and top elevation prefixes used by GetDimLabelItem, plus an entry for
 * all.
 */
namespace SeltaZo.DataEnum
{
    public class StrEdimItemType
    {
        public static string[] m_strEdimItemType = { "洞口底标高：", "洞口中心标高：", "洞口顶标高：", "全部" };
    }
}
