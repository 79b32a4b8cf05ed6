namespace weldaTix
{
    internal static class StringExtender
    {
        /// <summary>
        /// Converts the string to an integer, if it cannot be converted then return the default value.
        /// </summary>
        /// <param name="text">String to convert</param>
        /// <param name="defaultValue">Value to return if conversion is unable to be performed.</param>
        public static int ToInt(this string text, int defaultValue)
        {
            int _value = -1;

            if (int.TryParse(text, out _value))
                return _value;
            else
                return defaultValue;
        }

        /// <summary>
        /// Separates the string by individual components and then returns a string array
        /// containg the string to the left and string to right of the position.
        /// </summary>
        /// <param name="text">String to split</param>
        /// <param name="splitCharacter">Split character to break string by</param>
        /// <param name="position">The section you wish to split the string at.
        /// Note: -1 means return has pair with x[n-1], x[n]. Where as 0 will return nothing because it is assumed the string cannot split at 0</param>
        public static string[] Slice(this string text, char splitCharacter, int position)
        {
            string before = "", after = "";

            if (position == 0 || string.IsNullOrEmpty(text))
                return null;

            string[] ar = text.Split(new char[] { splitCharacter }, System.StringSplitOptions.RemoveEmptyEntries);

            if (ar.Length <= 1 || position >= ar.Length)
                return null;

            if (position == -1)
            {
                return new string[] { text.Substring(0, text.LastIndexOf(ar[ar.Length - 1])).Trim().Trim(new char[] { splitCharacter }), ar[ar.Length - 1] };
            }

            for (int i = 0; i < ar.Length; i++)
            {
                if (i <= position)
                    before += ar[i] + splitCharacter;
                else
                    after += ar[i] + splitCharacter;
            }

            return new string[] { before.Trim(new char[] {splitCharacter}), after.Trim(new char[] { splitCharacter }) };
        }



        /// <summary>
        /// Extracts a section of the string that occurs between the firstToken and secondToken
        /// </summary>
        /// <param name="me">The string you wish to extract information from</param>
        /// <param name="firstToken">The starting string to extract string after</param>
        /// <param name="secondToken">The ending string to cease the extraction at</param>
        /// <param name="stringToReturnOnError">The value to return if any errors occur</param>
        /// <returns>The extracted string, or the stringToReturnOnError value if an error occurs</returns>
        public static string GetSequence(this string me, string firstToken, string secondToken, string stringToReturnOnError)
        {
            try
            {
                int start = me.IndexOf(firstToken);
                if (start < 0)
                    return stringToReturnOnError;
                start += firstToken.Length;
                int length = me.IndexOf(secondToken, start) - start;

                if (start > 0 && length > 0)
                    return me.Substring(start, length).Trim();
                else
                    return stringToReturnOnError;
            }
            catch
            {
                return stringToReturnOnError;
            }
        }

        /// <summary>
        /// Extracts a section of the string that occurs after firstToken and before secondToken
        /// </summary>
        /// <param name="me">The string you wish to extract information from</param>
        /// <param name="startPosition">Starting position of firstToken</param>
        /// <param name="firstToken">The starting string to extract string after</param>
        /// <param name="secondToken">The ending string to cease the extraction at</param>
        /// <param name="stringToReturnOnError">The value to return if any errors occur</param>
        /// <returns>The extracted string, or the stringToReturnOnError value if an error occurs</returns>
        public static string GetSequence(this string me, ref int startPosition, string firstToken, string secondToken, string stringToReturnOnError)
        {
            try
            {
                string temp = me.Substring(startPosition);

                int start = temp.IndexOf(firstToken);
                if (start < 0)
                    return stringToReturnOnError;
                start += firstToken.Length;
                int length = temp.IndexOf(secondToken, start) - start;

                if (length >= 0)
                    startPosition += start + length;

                if (start >= firstToken.Length && length > 0)
                    return temp.Substring(start, length).Trim();
                else
                    return stringToReturnOnError;
            }
            catch
            {
                return stringToReturnOnError;
            }
        }

        /// <summary>
        /// Extracts a section of the string that occurs after firstToken and before secondToken
        /// </summary>
        /// <param name="me">The string you wish to extract information from</param>
        /// <param name="firstToken">The starting string to extract string after</param>
        /// <param name="secondToken">The ending string to cease the extraction at</param>
        /// <param name="stringToReturnOnError">The value to return if any errors occur</param>
        /// <param name="position">The position at the END of the matching value</param>
        /// <returns>The extracted string, or the stringToReturnOnError value if an error occurs</returns>
        public static string GetSequence(this string me, string firstToken, string secondToken, string stringToReturnOnError, out int position)
        {
            position = -1;
            try
            {
                int start = me.IndexOf(firstToken);
                if (start < 0)
                    return stringToReturnOnError;
                start += firstToken.Length;
                int length = me.IndexOf(secondToken, start) - start;

                position = start + length;

                if (start > 0 && length > 0)
                    return me.Substring(start, length).Trim();
                else
                    return stringToReturnOnError;
            }
            catch
            {
                return stringToReturnOnError;
            }
        }
    }
}
