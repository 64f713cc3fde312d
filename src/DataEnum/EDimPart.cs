/*
 * Names five parts with fixed integer codes 0 to 4.
 */
namespace SeltaZo.DataEnum
{
    public enum EDimPart
    {
        eD1 = 0,
        eD2 = 1,
        eD3 = 2,
        eD4 = 3,
        eD5 = 4
    }
}
