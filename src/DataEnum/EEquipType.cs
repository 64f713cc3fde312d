using System.Linq.Expressions;

namespace SeltaZo.DataEnum
{
    //设备类型
    public enum EEquipType
    {
        //机械设备
        eMechanicalEquipment = 0,
        //电气设备
        eElectricalEquipment = 1,
        //集水器
        eWaterCollectorEquipment = 2
    }
}
