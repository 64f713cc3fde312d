namespace SeltaZo.DataEnum
{
    /// <summary>
    /// Which block of a stacked dimension an item belongs to.
    /// </summary>
    public enum EDimItemType
    {
        //底块
        eBottom = 0,
        //中块
        eMid = 1,
        //顶块
        eTop = 2,
        //未知
        eUnknown = 3
    }
}
