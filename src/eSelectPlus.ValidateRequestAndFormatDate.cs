/*
 * Posts a gateway response back to a URL and reduces the reply to "Approved" or "Failed", pulls a
 * value attribute out of HTML-like response text, and formats month/year strings with a
 * caller-supplied pattern. The helpers share no state. ValidateRequest and both FormatDate
 * overloads catch exceptions and return "Failed" or "-1" instead of throwing.
 */
using BRARENEX.Common.Hooks.Interfaces;
using System;
using System.IO;
using System.Net;

namespace BRARENEX.Gateways
{
    public partial class eSelectPlus : IGatewaysBase
    {
        #region eSelectPlus Payment Methods

        private string ValidateRequest(string gatewayResponse, string url)
        {
            StreamWriter sWriter = null;
            // Stays empty when url is null or empty, so the caller then gets an empty string
            // rather than "Failed".
            string retValue = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    string postdata = gatewayResponse;

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";
                    request.ContentLength = postdata.Length;

                    // SecurityProtocol is a static setting, so this applies to every later request
                    // made in the process.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    try
                    {
                        sWriter = new StreamWriter(request.GetRequestStream());
                        sWriter.Write(postdata);
                    }
                    catch (Exception)
                    {
                        retValue = "Failed";
                    }
                    finally
                    {
                        if (sWriter != null)
                        {
                            // Closing the writer flushes the body into the request stream, which
                            // has to happen before GetResponse sends the request.
                            sWriter.Close();
                        }
                    }

                    using (var sReader = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        retValue = sReader.ReadToEnd();
                        sReader.Close();
                    }
                    if (!string.IsNullOrEmpty(retValue))
                    {
                        var arrURLReturn = retValue.Split('&');
                        // With fewer than five '&'-separated fields, the raw reply text is
                        // returned unchanged.
                        if (arrURLReturn.Length >= 5)
                        {
                            retValue = arrURLReturn[4];
                            // make sure 2 equals signs don't show up in the output
                            int index = retValue.IndexOf('=', 1);
                            // For a fifth field "status=valid-approved", the '=' is at index 6,
                            // the rest is "valid-approved", and the case-insensitive match yields
                            // "Approved".
                            retValue = retValue.Substring(index + 1).ToUpper() == "VALID-APPROVED" ? "Approved" : "Failed";
                        }
                    }
                }
            }
            catch (Exception)
            {
                retValue = "Failed";
            }
            return retValue;
        }


        private string GetValuefromResponse(string response, string findvariable, string endTag)
        {
            string retValue = "";
            string searchString = "id=\"" + findvariable + "\" value=\"";
            // The search starts at index 1 and needs position > 0, so a match at the very start of
            // the response is ignored and "" is returned.
            int position= response.IndexOf(searchString, 1);
            int endPosition = 0;
            if (position > 0)
            {
                position = position + searchString.Length;
                endPosition = response.IndexOf(endTag, position);
                // For `<input id="x" value="12"/>` with findvariable "x" and endTag "\"", the
                // result is "12".
                retValue = response.Substring(position, endPosition - position);
            }
            return retValue;
        }

        private string FormatDate(string szDateFormat, string szMonth, string szYear)
        {
            string szReturn = "-1";
            try
            {
                // fix the format date if they put the year YYYY instead of yyyy or yy
                //   the proper format must be used for this to work properly!!!
                if (szDateFormat.Contains("YYYY"))
                    szDateFormat = szDateFormat.Replace("YYYY", "yyyy");
                else
                    szDateFormat = szDateFormat.Replace("YY", "yy");

                // A month of "0" becomes January, an empty month defaults to 1, an empty year to
                // 1990, and the day is always 1.
                if (szMonth == "0")
                    szMonth = "1";

                int nMonth = 1;
                int nYear = 1990;
                if (!string.IsNullOrEmpty(szMonth))
                    nMonth = int.Parse(szMonth);
                if (!string.IsNullOrEmpty(szYear))
                    nYear = int.Parse(szYear);
                var MyCurDate = new DateTime(nYear, nMonth, 1);
                // Format "MM/YY" with month "7" and year "2025" becomes "MM/yy" and gives "07/25".
                // A non-numeric or out-of-range month gives "-1".
                szReturn = MyCurDate.ToString(szDateFormat);
             }
            catch (Exception)
            {
                szReturn = "-1";
            }
            return szReturn;
        }

        private string FormatDate(string szDateFormat, string szYear)
        {
            try
            {
                // Returns the year string itself for a four-digit pattern, otherwise drops its
                // first two characters ("2025" gives "25"). A null year or one shorter than two
                // characters gives "-1".
                if (szDateFormat.Contains("YYYY"))
                    szDateFormat = szYear;
                else
                    szDateFormat = szYear.Substring(2);
                return szDateFormat;
            }
            catch (Exception)
            {
                return "-1";
            }
        }

        #endregion
    }
}
