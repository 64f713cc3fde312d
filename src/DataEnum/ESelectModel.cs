/*
 * Five selection modes coded 0 to 4, with none as the last value.
 */
namespace SeltaZo.DataEnum
{
    public enum ESelectModel
    {
        eSelect = 0,
        ePickBox = 1,
        eLevel = 2,
        eProject = 3,
        eNone = 4
    }
}
