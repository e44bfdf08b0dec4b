using BRARENEX.Common.Hooks.Interfaces;
using System;
using Autofac;
using Newtonsoft.Json;

namespace BRARENEX.Gateways {
    public partial class BeanStream : IGatewaysBase  {

        private const String GatewayUrl         = "https://www.beanstream.com/scripts/process_transaction.asp";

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



        public string RequestPaymentGateway(String jsonInput, string jsonConfVars) {
            this.ConstructRequest(ref jsonInput, jsonConfVars);
            this.SendRequest(ref jsonInput);
            return jsonInput; 
        }
    }
}
