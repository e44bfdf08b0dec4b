using Autofac;
using BRARENEX.Common.Hooks.Interfaces;
using BRARENEX.Common.IoC;
using Newtonsoft.Json.Linq;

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

        public string RequestPaymentGateway(string jsonInput, string jsonConfVars)
        {
            ConstructRequest(ref jsonInput, jsonConfVars);
            SendRequest(ref jsonInput);
            return jsonInput;
        }

        #endregion
    }
}
