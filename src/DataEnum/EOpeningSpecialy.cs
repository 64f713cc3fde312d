/*
 * Two opening shapes: circular is coded 0 and rectangular is coded 1.
 */
namespace SeltaZo.DataEnum
{
    public enum EOpeningSpecialy
    {
        eCircleOpening = 0,
        eRectOpening = 1
    }
}
