/*
 * Maps a gateway reply to an approval status and formats month and year strings as date text.
 * ParseResponse decides from its jsonInput argument alone, and both FormatDate overloads return
 * "-1" when anything inside them throws.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;


namespace BRARENEX.Gateways
{
    public partial class AuthdotNet : Common.Hooks.Interfaces.IGatewaysBase
    {
        #region IGatewaysBase Members

        public string ParseResponse(string gatewayResponse, string jsonInput)
        {
            string sRetStatus = string.Empty;
            string[] gateWayResult = System.Text.RegularExpressions.Regex.Split(jsonInput, ",");

            // Only the first comma-separated field is tested, by substring: "10" counts as
            // approved because the "1" check runs first, and any field without a "1" gives
            // "Failed".
            if (gateWayResult[0].Contains("1")) //approved
            {
                sRetStatus = "Approved";
            }
            else if (gateWayResult[0].Contains("0"))
            {
                sRetStatus = "Failed";
            }
            else //failed
            {
                sRetStatus = "Failed";
            }
            return sRetStatus;
        }


        private string FormatDate(string szDateFormat, string szMonth, string szYear)
        {
            string retvalue = "-1";
            try
            {
                // .NET custom date formats take lower-case y for years, so "YYYY" or "YY" is
                // lowered before use.
                if (szDateFormat.Contains("YYYY"))
                {
                    szDateFormat = szDateFormat.Replace("YYYY", "yyyy");
                }
                else
                {
                    szDateFormat = szDateFormat.Replace("YY", "yy");
                }

                // Month "0" is treated as January; an empty month or year falls back to 1 or 1990.
                // Example: format "MM/YY", month "3", year "2025" gives "03/25".
                if (szMonth == "0")
                {
                    szMonth = "1";
                }
                int month = 1;
                int year = 1990;
                if (!string.IsNullOrEmpty(szMonth))
                {
                    month = int.Parse(szMonth);
                }
                if (!string.IsNullOrEmpty(szYear))
                {
                    year = int.Parse(szYear);
                }
                System.DateTime dt = new System.DateTime(year, month, 1);
                retvalue = dt.ToString(szDateFormat);
            }
            catch (Exception ex)
            {
                retvalue = "-1";
            }
            return retvalue;

        }

        /// <summary>
        /// Returns the year text whole for a "YYYY" format, or without its first two characters
        /// otherwise, so "2025" becomes "25"; a one-character year throws and gives "-1".
        /// </summary>
        private string FormatDate(string szDateFormat, string szYear)
        {
            try
            {
                if (szDateFormat.Contains("YYYY"))
                {
                    szDateFormat = szYear;
                }
                else
                {
                    szDateFormat = szYear.Substring(2);
                }
                return szDateFormat;
            }
            catch (Exception ex)
            {
                return "-1";
            }
        }
        #endregion
    }
}
