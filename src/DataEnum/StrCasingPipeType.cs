/*
 * Keeps the labels for the host kinds that can be modified in one public static string array; each
 * label's position in the array is its index.
 */
namespace SeltaZo.DataEnum
{
    /// <summary>
    /// 开洞主体可修改的类型
    /// </summary>
    public class StrCasingPipeType
    {
        public static string[] m_strCasingPipeType = { "顶板", "底板", "左侧墙体", "右侧墙体", "通气立管对应的桥架槽式", "风管圆管", "风口（方形松芯型）", "风口（圆形YPT引至风口）", "风口（方形YPT引至风口）" };
    }
}
