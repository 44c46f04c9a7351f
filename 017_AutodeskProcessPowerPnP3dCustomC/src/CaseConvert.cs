using System;
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// 全角半角相互转换类
    /// </summary>
    public class CaseConvert
    {
        #region 全角半角转换
        /// <summary>
        /// 全角转半角
        /// </summary>
        /// <param name="sbcStr">要转换的字符串</param>
        /// <returns></returns>
        public static string ConvertSBC2DBC(string sbcStr)
        {
            string GetDBCStr = string.Empty;

            char[] c = sbcStr.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // 12288 is the full-width space, mapped to the ASCII space.
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                // Full-width characters 65281 to 65374 are shifted down by 65248 into ASCII 33 to
                // 126; for example 65297 becomes 49, the digit 1.
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new String(c);
        }

        /// <summary>
        /// 半角转全角
        /// </summary>
        /// <param name="dbcStr">要转换的字符串</param>
        /// <returns></returns>
        public static string ConvertDBC2SBC(string dbcStr)
        {
            string GetSBCStr = string.Empty;

            char[] c = dbcStr.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                    continue;
                }
                // Printable characters 33 to 126 are shifted up into the full-width block; control
                // characters below 32, such as line breaks and tabs, stay as they are.
                if (c[i] > 32 && c[i] < 127)
                    c[i] = (char)(c[i] + 65248);
            }
            return new String(c);
        }

        #endregion

    }
}
