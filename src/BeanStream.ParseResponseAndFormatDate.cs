/*
 * Turns a gateway reply into "Approved" or "Failed", and renders card-expiry months and years in a
 * caller-given pattern. ParseResponse ignores gatewayResponse and reads jsonInput as &/= separated
 * text. Both FormatDate overloads return "-1" when any step throws.
 */
using System;
using System.Linq;
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    public partial class BeanStream : IGatewaysBase
    {
        public string ParseResponse(string gatewayResponse, string jsonInput)
        {
            string response;

            string[] separators = { "&", "=" };
            // Splitting "a=1&b=x" on both separators gives ["a","1","b","x"], so index 1 is the
            // first field's value.
            string[] responseFields = jsonInput.Split(separators,
                                StringSplitOptions.RemoveEmptyEntries);


            // Any value containing "1" approves, so "10" is Approved because this test runs before
            // the "0" test.
            if (responseFields.Length > 1 && responseFields[1].Contains("1"))
            {
                response = "Approved";
            }
            else if (responseFields.Length > 1 && responseFields[1].Contains("0"))
            {
                response = "Failed";
            }
            else
            {
                // Fewer than two tokens, or a value without "1" or "0", also fails.
                response = "Failed";
            }

            return response;
        }

        private string FormatDate(string szDateFormat, string szMonth, string szYear)
        {
            string szFormattedDate = "-1";
            try
            {
                // "YYYY" is tested first because it contains "YY"; both become .NET's lowercase
                // year specifiers.
                if (szDateFormat.Contains("YYYY"))
                {
                    szDateFormat = szDateFormat.Replace("YYYY", "yyyy");
                }
                else
                {
                    szDateFormat = szDateFormat.Replace("YY", "yy");
                }

                // Month "0" is treated as January.
                if (szMonth == "0")
                {
                    szMonth = "1";
                }

                int iMonth = 1;
                int iYear = 1990;

                if (!string.IsNullOrEmpty(szMonth))
                {
                    iMonth = int.Parse(szMonth);
                }

                if (!string.IsNullOrEmpty(szYear))
                {
                    iYear = int.Parse(szYear);
                }

                // Day is fixed at 1. "MM/YY", "3", "2025" gives "03/25"; month 13 throws and
                // yields "-1".
                DateTime adate = new DateTime(iYear, iMonth, 1);
                szFormattedDate = adate.ToString(szDateFormat);

            }
            catch (Exception)
            {
                szFormattedDate = "-1";
            }
            return szFormattedDate;
        }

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
                    // "2025" becomes "25"; a year shorter than two characters throws and yields
                    // "-1".
                    szDateFormat = szYear.Substring(2);
                }
                return szDateFormat;
            }
            catch (Exception)
            {

                return "-1";
            }

        }




    }
}
