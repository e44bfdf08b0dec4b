/*
 * Turns a JSON payment request into a URL-encoded post string for the gateway and hands the
 * enriched JSON on to SendRequest. Fixed constants give each gateway field name and are paired
 * with input property names. The post string is built from the input values, the amount, the
 * expiry year and the posted configuration variables. It is then stored back on the JSON as
 * PostRequest.
 */
using System;
using System.Globalization;
using System.Web;
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
   #region ========= eSelectPlus ==========

   public partial class eSelectPlus : IGatewaysBase
   {
      #region ::Payment Parameter(s)::

      /// <summary>
      /// An empty field name marks a value that is not posted, because ConstructRequest skips any
      /// field whose name is "".
      /// </summary>
      const String GatewayUrl = "https://esqa.moneris.com/HPPDP/index.php";
      const String CustomerId = "cust_id";
      const String FirstName = "bill_first_name";
      const String LastName = "bill_last_name";
      const String CreditCardNo = "cc_num";
      const String CreditCardType = "";
      const String ExpDateFormat = "MMYY";
      const String ExpDate = "";
      const String CVV2 = "";
      const String BillingAddress = "bill_address_one";
      const String BillingCity = "bill_city";
      const String BillingState = "bill_state_or_province";
      const String BillingCountry = "bill_country";
      const String ZipCode = "bill_postal_code";
      const String BillingPhone = "bill_phone";
      const String BillingFax = "bill_fax";
      const String BillingEmail = "email";
      /// <summary>
      /// This is appended to "F" to form the number format, so "2" gives "F2" and an amount of 12.5
      /// is sent as "12.50".
      /// </summary>
      const String DecimalPosition = "2";
      const String Amount = "charge_total";
      const String TransactionId = "order_id";
      const String ItemName = "";
      const String ExpiryMonth = "expMonth";
      const String ExpiryYear = "expYear";
      const Boolean IsHtml = false;
      const String GatewayName = "eSelectPlus";
      const String ItemNumber = "";
      #endregion

      /// <summary>
      /// ConstructRequest rewrites jsonInput in place before SendRequest gets it, so this order
      /// must be kept; whatever SendRequest leaves in jsonInput is returned.
      /// </summary>
      public String RequestPaymentGateway(String jsonInput, String jsonConfVars)
      {
         ConstructRequest(ref jsonInput, jsonConfVars);
         SendRequest(ref jsonInput);
         return jsonInput;
      }

      private void ConstructRequest(ref String jsonInput, String jsonConfVars)
      {
         dynamic data = JsonConvert.DeserializeObject(jsonInput);
         dynamic confData = JsonConvert.DeserializeObject(jsonConfVars);
         // The input must carry a Url member, since ToString is called on it directly; a blank
         // value falls back to the built-in gateway URL.
         if (String.IsNullOrWhiteSpace(data.Url.ToString()))
         {
            data.Url = GatewayUrl;
         }
         // Each row pairs a gateway field name with the input property that supplies its value.
         String[,] postFields = {
            { CustomerId, "CustomerID" }, { FirstName, "FirstName" }, { LastName, "LastName" },
            { CreditCardNo, "CreditCardNo" }, { CreditCardType, "CreditCardType" }, { CVV2, "Cvv2" },
            { BillingAddress, "BillingAddress1" }, { BillingCity, "City" }, { BillingState, "State" },
            { BillingCountry, "CountryName" }, { ZipCode, "ZipCode" }, { BillingPhone, "BillingPhone" },
            { BillingFax, "BillingFax" }, { BillingEmail, "BillingEmail" }, { TransactionId, "TransactionKey" },
            { ItemName, "ItemName" }, { ItemNumber, "ItemNumber" }, { ExpiryMonth, "Month" }
         };
         String postRequest = "";
         for (int i = 0; i < postFields.GetLength(0); i++)
         {
            // Only properties present in the input are sent, each value URL-encoded and every pair
            // ending in "&".
            if (postFields[i, 0] != "" && data[postFields[i, 1]] != null)
            {
               postRequest += $"{postFields[i, 0]}={HttpUtility.UrlEncode(data[postFields[i, 1]].ToString())}&";
            }
         }
         if (Amount != "" && data.GatewayAmount != null)
         {
            // InvariantCulture keeps the decimal separator a dot whatever the server culture is.
            postRequest += $"{Amount}={((decimal)data.GatewayAmount).ToString("F" + DecimalPosition, CultureInfo.InvariantCulture)}&";
         }
         if (ExpDate != "" && data.Month != null && data.Year != null)
         {
            postRequest += $"{ExpDate}={FormatDate(ExpDateFormat, data.Month.ToString(), data.Year.ToString())}&";
         }
         if (ExpiryYear != "" && data.Year != null)
         {
            // The year is posted on its own under the expiry-year field, formatted through
            // FormatDate with only the year given.
            postRequest += $"{ExpiryYear}={FormatDate(ExpDateFormat, data.Year.ToString())}&";
         }
         if (confData.GatewayConfVariables != null)
         {
            foreach (dynamic confVariable in confData.GatewayConfVariables)
            {
               // A boolean true converts to the string "True", so only variables flagged for
               // posting are added, and the seal variable is always left out.
               if (confVariable.IsPost.ToString() == "True" && confVariable.VariableName.ToString() != "TAMPER_PROOF_SEAL")
               {
                  postRequest += $"{confVariable.VariableName}={confVariable.VariableValue}&";
               }
            }
         }
         // The original input keeps all its members and gains the post string and the raw
         // configuration list.
         data.PostRequest = postRequest + AppendWithRequest(jsonConfVars);
         data.GatewayConfigs = confData.GatewayConfVariables;
         jsonInput = JsonConvert.SerializeObject(data);
      }
   }

   #endregion
}
