namespace Dramevio.Core
{
    /// <summary>
    /// Static class defines static string helper methods
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// String first letter to upper.
        /// </summary>
        /// <returns>Source string with upper case first letter.</returns>
        /// <param name="str">String source.</param>
        public static string FirstLetterToUpper(string str)
        {

            if (str == null)
            {
                return null;
            }

            // Strings of length 0 or 1 fall through to ToUpper, so an empty string comes back
            // empty and a single character comes back upper-cased.
            if (str.Length > 1)
            {
                return char.ToUpper(str[0]) + str.Substring(1);
            }

            return str.ToUpper();
        }
    }
}
