namespace SeltaZo.DataEnum
{
    public class ConstString
    {
        /// <summary>
        /// Name of the cut element's level parameter.
        /// </summary>
        public static string strParaLevel = "标高";
    }
}
