using System;
using BRARENEX.Common.Hooks.Interfaces;

namespace BRARENEX.Gateways
{
   #region ========= eSelectPlus ==========

   public partial class eSelectPlus : IGatewaysBase
   {
      #region ::Payment Parameter(s)::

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

      public String RequestPaymentGateway(String jsonInput, String jsonConfVars)
      {
         ConstructRequest(ref jsonInput, jsonConfVars);
         SendRequest(ref jsonInput);
         return (jsonInput);
      }
   }

   #endregion
}
