/*
 * Checks a payment gateway notification by posting it back to the gateway URL given in the JSON
 * input with cmd=_notify-validate, then maps a "verified" reply to "approved" and passes any other
 * reply through. Private helpers also build month/year date strings from a format pattern,
 * returning "-1" when they fail.
 */
using System;
using System.IO;
using System.Net;
using Autofac;
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    public partial class PayPal : IGatewaysBase
    {
        public string ParseResponse(string gatewayResponse, string jsonInput)
        {
            dynamic jData = JsonConvert.DeserializeObject(jsonInput);
            string gatewayServiceUrl = (string)(jData.GatewayUrl);
            string validationResult = ValidateRequest(gatewayResponse, gatewayServiceUrl);

            // The match ignores case. Any other body, such as "INVALID", is returned as is, and so
            // are "Failed" and the empty string from a missing GatewayUrl.
            if (validationResult.ToLowerInvariant() == "verified")
            {
                return "approved";
            }
            else
            {
                return validationResult;
            }
        }
        private string ValidateRequest(string gatewayResponse, string url)
        {

            StreamWriter writer = null;
            string VerifyResponse = string.Empty;
            try
            {
                // With a null or empty url nothing is sent, and the empty VerifyResponse is
                // returned.
                if (!string.IsNullOrEmpty(url))
                {
                    // Create the request back
                    string validationRequest = gatewayResponse + "&cmd=_notify-validate";
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

                    // Set values for the request back
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.Method = "POST";
                    req.ContentLength = validationRequest.Length;

                    // This setting is process-wide and must be in place before the request stream
                    // is opened.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    //Write the request back IPN strings
                    try
                    {
                        writer = new StreamWriter(req.GetRequestStream());
                        writer.Write(validationRequest);
                    }
                    catch (Exception e)
                    {
                        VerifyResponse = "Failed";
                    }
                    finally
                    {
                        // Closing the writer flushes the body and closes the request stream, which
                        // has to happen before GetResponse reads the reply.
                        if (writer != null)
                            writer.Close();
                    }

                    // GetResponse throws WebException for non-success HTTP statuses, and the outer
                    // catch turns that into "Failed".
                    HttpWebResponse hwresp = (HttpWebResponse)req.GetResponse();

                    using (StreamReader sr = new StreamReader(hwresp.GetResponseStream()))
                    {
                        VerifyResponse = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch (Exception)
            {
                VerifyResponse = "Failed";
            }

            return VerifyResponse;
        }
        private string FormatDate(string szDateFormat, string szMonth, string szYear)
        {
            string szDate = "-1";
            try
            {
                // Uppercase tokens are lowered so .NET reads them as year specifiers, e.g. "MM/YY"
                // with month "3" and year "2025" gives "03/25".
                if (szDateFormat.Contains("YYYY"))
                {
                    szDateFormat = szDateFormat.Replace("YYYY", "yyyy");
                }
                else
                {
                    szDateFormat = szDateFormat.Replace("YY", "yy");
                }

                // Month "0" is treated as January. An empty month gives 1 and an empty year gives
                // 1990. A month such as 13 throws, so "-1" is returned.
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

                DateTime oDt = new DateTime(iYear, iMonth, 1);

                szDate = oDt.ToString(szDateFormat);
            }
            catch (Exception)
            {
                szDate = "-1";
            }

            return szDate;
        }

        /// <summary>
        /// A "YYYY" pattern returns the year unchanged. Otherwise the first two characters are
        /// dropped, e.g. "2025" becomes "25". A null argument or a year shorter than two characters
        /// yields "-1".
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
            catch (Exception)
            {
                return "-1";
            }

        }
    }
}
