/*
 * Six host kinds with fixed codes; the unknown kind is last, at 5.
 */
namespace SeltaZo.DataEnum
{
    public enum EHostObject
    {
        eArchWall = 0,
        eStruWall = 1,
        eBeam = 2,
        eArchFloor = 3,
        eStruFloor = 4,
        eUnKnown = 5
    }
}
