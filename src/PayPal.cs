/*
 * Turns a JSON payment request into a self-submitting HTML form aimed at the PayPal checkout
 * endpoint. RequestPaymentGateway hands the input and configuration JSON to ConstructRequest,
 * which reads the input's fields, maps selected ones onto gateway field names, adds the formatted
 * amount and posted configuration variables, and builds the form markup. The markup is stored in a
 * PostRequest property and the whole object is serialized back into the caller's string, so the
 * output JSON keeps every input field.
 */
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace BRARENEX.Gateways
{
    public partial class PayPal : BRARENEX.Common.Hooks.Interfaces.IGatewaysBase
    {      
        private const string GatewayUrl = "https://www.sandbox.paypal.com/cgi-bin/webscr";

        /// <summary>
        /// Each constant is the gateway-side field name for one input value; an empty constant
        /// means that value is never posted.
        /// </summary>
        private const string CustomerId = "on0";
        private const string FirstName = "";
        private const string LastName = "";
        private const string CreditCardNo = "";
        private const string CreditCardType = "";
        private const string ExpDateFormat = "MMYY";
        private const string ExpDate = "";
        private const string CVV2 = "";
        private const string BillingAddress = "";
        private const string BillingCity = "";
        private const string BillingState = "";
        private const string BillingCountry = "";
        private const string ZipCode = "";
        private const string BillingPhone = "";
        private const string BillingFax = "";
        private const string BillingEmail = "";
        private const string DecimalPosition = "2";
        private const string Amount = "amount";
        private const string TransactionId = "os0";
        private const string ItemName = "";
        private const string ExpiryMonth = "";
        private const string ExpiryYear = "";
        private const bool IsHtml = true;
        private const string GatewayName = "PayPal";
        private const string ItemNumber = "";

        #region Public Methods

        public string RequestPaymentGateway(string jsonInput, string jsonConfVars)
        {
            // ConstructRequest replaces jsonInput through ref, so the returned string is the
            // re-serialized JSON rather than the text that was passed in.
            this.ConstructRequest(ref jsonInput, jsonConfVars);
            return jsonInput;
        }        

        #endregion

        #region Private Methods

        private void ConstructRequest(ref string jsonInput, string jsonConfVars)
        {
            dynamic jData = JsonConvert.DeserializeObject(jsonInput);
            dynamic jConfVars = JsonConvert.DeserializeObject(jsonConfVars);
            // Url must exist in the input; a blank value is replaced by the gateway URL, which
            // then also becomes the form action.
            if (string.IsNullOrWhiteSpace(jData.Url.ToString()))
            {
                jData.Url = GatewayUrl;
            }
            // Each row pairs a gateway field name (column 0) with the input JSON property it is
            // read from (column 1).
            string[,] postFields = {
                { CustomerId, "CustomerID" }, { FirstName, "FirstName" }, { LastName, "LastName" },
                { CreditCardNo, "CreditCardNo" }, { CreditCardType, "CreditCardType" }, { CVV2, "Cvv2" },
                { BillingAddress, "BillingAddress1" }, { BillingCity, "City" }, { BillingState, "State" },
                { BillingCountry, "CountryName" }, { ZipCode, "ZipCode" }, { BillingPhone, "BillingPhone" },
                { BillingFax, "BillingFax" }, { BillingEmail, "BillingEmail" }, { TransactionId, "TransactionKey" },
                { ItemName, "ItemName" }, { ItemNumber, "ItemNumber" }, { ExpiryMonth, "Month" }
            };
            var postPairs = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < postFields.GetLength(0); i++)
            {
                // A row is posted only when its gateway name is non-empty and the input has that
                // property, so absent properties are skipped rather than sent empty.
                if (postFields[i, 0] != "" && jData[postFields[i, 1]] != null)
                {
                    postPairs.Add(new KeyValuePair<string, string>(postFields[i, 0], jData[postFields[i, 1]].ToString()));
                }
            }
            if (Amount != "" && jData.GatewayAmount != null)
            {
                // The amount is written with a fixed number of decimals in the invariant culture,
                // e.g. 12.5 becomes "12.50", regardless of the server's locale.
                postPairs.Add(new KeyValuePair<string, string>(Amount, ((decimal)jData.GatewayAmount).ToString("F" + DecimalPosition, CultureInfo.InvariantCulture)));
            }
            if (ExpDate != "" && jData.Month != null && jData.Year != null)
            {
                postPairs.Add(new KeyValuePair<string, string>(ExpDate, this.FormatDate(ExpDateFormat, jData.Month.ToString(), jData.Year.ToString())));
            }
            if (ExpiryYear != "" && jData.Year != null)
            {
                postPairs.Add(new KeyValuePair<string, string>(ExpiryYear, this.FormatDate(ExpDateFormat, jData.Year.ToString())));
            }
            if (jConfVars.GatewayConfVariables != null)
            {
                foreach (dynamic confVariable in jConfVars.GatewayConfVariables)
                {
                    // Only variables flagged for posting are added; IsPost is compared with the
                    // text "True", and TAMPER_PROOF_SEAL is always left out.
                    if (confVariable.IsPost.ToString() == "True" && confVariable.VariableName.ToString() != "TAMPER_PROOF_SEAL")
                    {
                        postPairs.Add(new KeyValuePair<string, string>(confVariable.VariableName.ToString(), confVariable.VariableValue.ToString()));
                    }
                }
            }
            string postRequest = string.Empty;
            if (IsHtml)
            {
                // Every name, value and the action URL pass through HtmlEncode, so quotes or angle
                // brackets in the data cannot break out of the attributes.
                postRequest = "<form name=\"" + GatewayName + "\" action=\"" + HttpUtility.HtmlEncode(jData.Url.ToString()) + "\" method=\"post\">";
                foreach (var postPair in postPairs)
                {
                    postRequest += "<input type=\"hidden\" name=\"" + HttpUtility.HtmlEncode(postPair.Key) + "\" value=\"" + HttpUtility.HtmlEncode(postPair.Value) + "\" />";
                }
                // The inline script submits the form as soon as the page renders it, sending the
                // browser straight to the gateway.
                postRequest += "</form><script type=\"text/javascript\">document.forms[\"" + GatewayName + "\"].submit();</script>";
            }
            // PostRequest stays an empty string when IsHtml is false.
            jData.PostRequest = postRequest;
            jsonInput = JsonConvert.SerializeObject(jData);
        }

        #endregion
    }
}
