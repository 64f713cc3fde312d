/*
 * Five discipline codes 0 to 4; unknown is the last value.
 */
namespace SeltaZo.DataEnum
{
    public enum ESpeciality
    {
        ePipe = 0,
        eHvac = 1,
        eElec = 2,
        eMulti = 3,
        eUnknown = 4
    }
}
