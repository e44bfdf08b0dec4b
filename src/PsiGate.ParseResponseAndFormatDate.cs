/*
 * Converts an XML payload into JSON and returns its Result part, and shortens a year string to
 * four or two digits depending on a date format.
 */
using BRARENEX.Common.Hooks.Interfaces;
using System;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    internal partial class PsiGate : IGatewaysBase
    {
        public string ParseResponse(string gatewayResponse, string jsonInput)
        {
            // The XML root element becomes the single top-level key, so Result resolves only when
            // the root element is named Result.
            dynamic XMLconvertedData = JsonConvert.DeserializeObject<ExpandoObject>(JsonConvert.SerializeXNode(XDocument.Parse(jsonInput)));
            return JsonConvert.SerializeObject(XMLconvertedData.Result);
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
                    // For example, "2024" becomes "24".
                    szDateFormat = szYear.Substring(2);
                }
                return szDateFormat;
            }

            catch (Exception)
            {
                // A null argument, or a year shorter than two characters, ends here.
                return "-1";
            }
        }
    }
}
