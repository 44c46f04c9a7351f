using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    public partial class FormatToolsUtil
    {
        private static readonly Regex s_picture = new Regex(@":(0+)\}?$");

        /// <summary>
        /// A field's value as its format characters want it: a field with a picture of zeros ("{Number:000}") pads a
        /// whole number to the picture's width; other values stay as they are.
        /// </summary>
        public string FormatString(string formatCharacters, string value)
        {
            Match picture = s_picture.Match(formatCharacters ?? string.Empty);
            long number;
            if (!picture.Success || !long.TryParse(value, out number))
                return value;
            return number.ToString(new string('0', picture.Groups[1].Value.Length));
        }
    }
}
