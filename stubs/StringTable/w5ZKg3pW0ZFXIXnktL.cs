// Stand-in for the code's hidden string table, which this project does not hold: it decodes
// nothing, holds no text and returns an empty string for every id.
namespace WGkqoiJqJFXJubfZhO
{
    public class w5ZKg3pW0ZFXIXnktL
    {
        public static string mgwGjaKeXN(int id)
        {
            return string.Empty;
        }
    }
}
