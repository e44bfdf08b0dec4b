/*
 * Builds a URL-encoded form body for a card payment from a JSON input, stores it back into that
 * JSON, and hands it on for sending. RequestPaymentGateway is the entry point: ConstructRequest
 * rewrites jsonInput in place (by ref), then SendRequest receives the same string by ref, and
 * whatever it leaves there is returned. Input field names are mapped to gateway parameter names
 * through the constants below. Gateway configuration variables can add extra parameters and supply
 * the Passcode.
 */
using BRARENEX.Common.Hooks.Interfaces;
using System;
using System.Globalization;
using System.Web;
using Autofac;
using Newtonsoft.Json;

namespace BRARENEX.Gateways {
    public partial class BeanStream : IGatewaysBase  {

        private const String GatewayUrl         = "https://www.beanstream.com/scripts/process_transaction.asp";

        /// <summary>
        /// Gateway parameter names; an empty value makes ConstructRequest leave that field out of
        /// the body.
        /// </summary>
        private const String CustomerId         = "trnCardOwner";
        private const String FirstName          = "";
        private const String LastName           = "";
        private const String CreditCardNo       = "trnCardNumber";
        private const String CreditCardType     = "";
        private const String ExpDateFormat      = "MMYY";
        private const String ExpDate            = "";
        private const String CVV2               = "";
        private const String BillingAddress     = "ordAddress1";
        private const String BillingCity        = "ordCity";
        private const String BillingState       = "ordProvince";
        private const String BillingCountry     = "ordCountry";
        private const String ZipCode            = "ordPostalCode";
        private const String BillingPhone       = "ordPhoneNumber";
        private const String BillingFax         = "";
        private const String BillingEmail       = "ordEmailAddress";
        private const String DecimalPosition    = "2";
        private const String Amount             = "trnAmount";
        private const String TransactionId      = "trnOrderNumber";
        private const String ItemName           = "";
        private const String ExpiryMonth        = "trnExpMonth";
        private const String ExpiryYear         = "trnExpYear";
        private const Boolean IsHtml            = false;
        private const String GatewayName        = "Beanstream";
        private const String ItemNumber         = "";



        /// <summary>
        /// Returns the JSON as it stands after both steps, so the caller gets the built PostRequest
        /// plus any changes SendRequest makes.
        /// </summary>
        public string RequestPaymentGateway(String jsonInput, string jsonConfVars) {
            this.ConstructRequest(ref jsonInput, jsonConfVars);
            this.SendRequest(ref jsonInput);
            return jsonInput; 
        }

        private void ConstructRequest(ref String jsonInput, String jsonConfVars) {
            dynamic inputs = JsonConvert.DeserializeObject(jsonInput);
            dynamic confVars = JsonConvert.DeserializeObject(jsonConfVars);
            // A blank Url is replaced with the default gateway address.
            if (String.IsNullOrWhiteSpace(inputs.Url.ToString())) inputs.Url = GatewayUrl;

            // Each row pairs a gateway parameter name (column 0) with the input JSON property it
            // is read from (column 1).
            String[,] postFields = {
                { CustomerId, "CustomerID" }, { FirstName, "FirstName" }, { LastName, "LastName" },
                { CreditCardNo, "CreditCardNo" }, { CreditCardType, "CreditCardType" }, { CVV2, "Cvv2" },
                { BillingAddress, "BillingAddress1" }, { BillingCity, "City" }, { BillingState, "State" },
                { BillingCountry, "CountryName" }, { ZipCode, "ZipCode" }, { BillingPhone, "BillingPhone" },
                { BillingFax, "BillingFax" }, { BillingEmail, "BillingEmail" }, { TransactionId, "TransactionKey" },
                { ItemName, "ItemName" }, { ItemNumber, "ItemNumber" }, { ExpiryMonth, "Month" }
            };
            String postRequest = "";
            for (int i = 0; i < postFields.GetLength(0); i++) {
                // A row is used only when its gateway name is non-empty and the input has that
                // property; every pair ends with '&', so the body keeps a trailing ampersand.
                if (postFields[i, 0] != "" && inputs[postFields[i, 1]] != null)
                    postRequest += String.Format("{0}={1}&", postFields[i, 0], HttpUtility.UrlEncode(inputs[postFields[i, 1]].ToString()));
            }
            // Amount is formatted with two decimals under invariant culture, e.g. 12.5 becomes
            // "trnAmount=12.50&".
            if (Amount != "" && inputs.GatewayAmount != null)
                postRequest += String.Format("{0}={1}&", Amount, ((decimal)inputs.GatewayAmount).ToString("F" + DecimalPosition, CultureInfo.InvariantCulture));
            if (ExpDate != "" && inputs.Month != null && inputs.Year != null)
                postRequest += String.Format("{0}={1}&", ExpDate, this.FormatDate(ExpDateFormat, inputs.Month.ToString(), inputs.Year.ToString()));
            if (ExpiryYear != "" && inputs.Year != null)
                postRequest += String.Format("{0}={1}&", ExpiryYear, this.FormatDate(ExpDateFormat, inputs.Year.ToString()));

            // Config variables flagged IsPost are appended unencoded; TAMPER_PROOF_SEAL is never
            // posted.
            if (confVars.GatewayConfVariables != null) {
                foreach (dynamic confVar in confVars.GatewayConfVariables) {
                    // Passcode is copied onto the input JSON whether or not it is also posted.
                    if (confVar.VariableName.ToString() == "Passcode") inputs.Passcode = confVar.VariableValue;
                    if (confVar.IsPost.ToString() == "True" && confVar.VariableName.ToString() != "TAMPER_PROOF_SEAL")
                        postRequest += String.Format("{0}={1}&", confVar.VariableName, confVar.VariableValue);
                }
            }
            // The body is stored on the input object and re-serialized so the ref jsonInput
            // carries it to SendRequest.
            inputs.PostRequest = postRequest;
            jsonInput = JsonConvert.SerializeObject(inputs);
        }
    }
}
