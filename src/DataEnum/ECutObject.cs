using System.Linq.Expressions;

namespace SeltaZo.DataEnum
{
    //开洞对象类型
    public enum ECutObject
    {
        //线槽
        eCableTray = 0,
        //矩形风管
        eDuct = 1,
        //圆形风管
        eRoundDuct = 2,
        //水管
        eWaterPipe = 3,
        //高压管
        eHvPipe = 4,
        //消火栓
        eHydrant = 5,
        //配电箱
        eDistributionBox = 6,
        //集水器
        eWaterCollector = 7,
        //集水坑
        eSump = 8,
        //排水明沟
        eDrainageDitch = 9,
        //多回路槽盒
        eMulti = 10,
        //多实管洞口
        ePipeMulti = 11,
        //未知
        eUnKnow = 12
    }
}
