using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    public partial class PayPal : BRARENEX.Common.Hooks.Interfaces.IGatewaysBase
    {      
        private const string GatewayUrl = "https://www.sandbox.paypal.com/cgi-bin/webscr";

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
            this.ConstructRequest(ref jsonInput, jsonConfVars);
            return jsonInput;
        }        

        #endregion
    }
}
