namespace SeltaZo.Assist
{
    /// <summary>
    /// Unit helpers.
    /// </summary>
    public class AssistFunc
    {
        /// <summary>
        /// Feet (Revit's internal length) to millimetres.
        /// </summary>
        public static double feetToMM(double dFeet)
        {
            return dFeet * 304.8;
        }
    }
}
