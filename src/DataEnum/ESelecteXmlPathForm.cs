/*
 * Tells which of three windows an XML path selection is for.
 */
namespace SeltaZo.DataEnum
{
    public enum ESelecteXmlPathForm
    {
        //设计输入窗口
        eDesignInput = 0,
        //创建洞口窗口
        eCreateOpening = 1,
        //检查洞口窗口
        eCheckOpening = 2
    }
}
