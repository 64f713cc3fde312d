/*
 * Unopened is coded 0, so it is the default value of this enum.
 */
namespace SeltaZo.DataEnum
{
    public enum EOpeningState
    {
        eUnOpen = 0,
        eOpen = 1
    }
}
