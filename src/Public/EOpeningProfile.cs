namespace SeltaZo.Public
{
    /// <summary>
    /// Opening profile shape, stored as its number in the opening data.
    /// </summary>
    public enum EOpeningProfile
    {
        eCircle = 0,
        eRect = 1
    }
}
