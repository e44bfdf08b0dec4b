/*
 * Turns a JSON payment request into a URL-encoded form body for a card gateway and hands it on for
 * sending. RequestPaymentGateway first runs ConstructRequest. That method reads the request and
 * configuration JSON, fills in a default Url, maps request properties to form field names, adds
 * the amount, expiry date and posted configuration variables, and stores the body as PostRequest.
 * The rewritten JSON then passes through SendRequest by reference, and that final string is what
 * the caller gets back.
 */
using Autofac;
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Web;

namespace BRARENEX.Gateways
{
    public partial class AuthdotNet : IGatewaysBase
    {
        #region #Local variables

        const string GatewayUrl = "https://test.authorize.net/gateway/transact.dll";
        const string CustomerId = "x_cust_id";
        const string FirstName = "x_first_name";
        const string LastName = "x_last_name";
        const string CreditCardNo = "x_card_num";
        const string CreditCardType = "";
        const string ExpDateFormat = "MMYYYY";
        const string ExpDate = "x_exp_date";
        const string CVV2 = "x_CVV2";
        const string BillingAddress = "x_address";
        const string BillingCity = "x_City";
        const string BillingState = "x_State";
        const string BillingCountry = "x_Country";
        const string ZipCode = "x_zip";
        const string BillingPhone = "x_phone";
        const string BillingFax = "x_Fax";
        const string BillingEmail = "x_email";
        const string DecimalPosition = "2";
        const string Amount = "x_amount";
        const string TransactionId = "";
        const string ItemName = "";
        const string ExpiryMonth = "";
        const string ExpiryYear = "";
        const string ItemNumber = "x_invoice_num";
        const bool IsHtml = false;
        const string GatewayName = "Authorize.Net";

        #endregion
        
        #region #Core functions

        /// <summary>
        /// Both steps rewrite jsonInput in place, so the order matters: SendRequest sees the JSON
        /// only after PostRequest has been added to it.
        /// </summary>
        public string RequestPaymentGateway(string jsonInput, string jsonConfVars)
        {
            ConstructRequest(ref jsonInput, jsonConfVars);
            SendRequest(ref jsonInput);
            return jsonInput;
        }

        //build the post from the request and the posted configuration variables
        void ConstructRequest(ref string jsonInput, string jsonConfVars)
        {
            dynamic requestObject = JsonConvert.DeserializeObject(jsonInput);
            dynamic confObject = JsonConvert.DeserializeObject(jsonConfVars);
            // On the dynamic object a missing property reads as null, so the input must contain a
            // Url property. A blank or whitespace Url is replaced by the default endpoint.
            if (string.IsNullOrWhiteSpace(requestObject.Url.ToString()))
            {
                requestObject.Url = GatewayUrl;
            }
            // Each row pairs a form field name with the request property it reads. Rows whose
            // field name constant is empty are skipped by the loop: card type, transaction key,
            // item name and month.
            string[,] postFields = {
                { CustomerId, "CustomerID" }, { FirstName, "FirstName" }, { LastName, "LastName" },
                { CreditCardNo, "CreditCardNo" }, { CreditCardType, "CreditCardType" }, { CVV2, "Cvv2" },
                { BillingAddress, "BillingAddress1" }, { BillingCity, "City" }, { BillingState, "State" },
                { BillingCountry, "CountryName" }, { ZipCode, "ZipCode" }, { BillingPhone, "BillingPhone" },
                { BillingFax, "BillingFax" }, { BillingEmail, "BillingEmail" }, { TransactionId, "TransactionKey" },
                { ItemName, "ItemName" }, { ItemNumber, "ItemNumber" }, { ExpiryMonth, "Month" }
            };
            var postRequest = string.Empty;
            for (int i = 0; i < postFields.GetLength(0); i++)
            {
                // A property is sent only when it is present in the request. Its value is
                // URL-encoded, and every pair ends with '&', so a non-empty body keeps a trailing
                // '&'.
                if (postFields[i, 0] != "" && requestObject[postFields[i, 1]] != null)
                {
                    postRequest += String.Format("{0}={1}&", postFields[i, 0], HttpUtility.UrlEncode(requestObject[postFields[i, 1]].ToString()));
                }
            }
            if (Amount != "" && requestObject.GatewayAmount != null)
            {
                // The amount is cast to decimal and written with two decimals in invariant
                // culture, so 12.5 becomes x_amount=12.50 whatever the server locale.
                postRequest += String.Format("{0}={1}&", Amount, ((decimal)requestObject.GatewayAmount).ToString("F" + DecimalPosition, CultureInfo.InvariantCulture));
            }
            if (ExpDate != "" && requestObject.Month != null && requestObject.Year != null)
            {
                // The expiry date is sent only when both Month and Year are present. FormatDate
                // builds the value from ExpDateFormat.
                postRequest += String.Format("{0}={1}&", ExpDate, FormatDate(ExpDateFormat, requestObject.Month.ToString(), requestObject.Year.ToString()));
            }
            if (ExpiryYear != "" && requestObject.Year != null)
            {
                postRequest += String.Format("{0}={1}&", ExpiryYear, FormatDate(ExpDateFormat, requestObject.Year.ToString()));
            }
            if (confObject.GatewayConfVariables != null)
            {
                foreach (dynamic confVariable in confObject.GatewayConfVariables)
                {
                    // Only variables whose IsPost prints as "True" are appended, which is how a
                    // JSON boolean true renders. TAMPER_PROOF_SEAL is always left out.
                    if (confVariable.IsPost.ToString() == "True" && confVariable.VariableName.ToString() != "TAMPER_PROOF_SEAL")
                    {
                        postRequest += String.Format("{0}={1}&", confVariable.VariableName, confVariable.VariableValue);
                    }
                }
            }
            // The body is stored on the request object, and the whole object is reserialized to
            // replace the caller's jsonInput.
            requestObject.PostRequest = postRequest;
            jsonInput = JsonConvert.SerializeObject(requestObject);
        }

        #endregion
    }
}
