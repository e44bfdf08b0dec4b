/*
 * Reads owner and gateway IDs, a transaction key and gateway settings from the JSON input, builds
 * a query string from them, and checks it with ValidateRequest at a configured verification URL.
 * The result stays "Failed" unless a URL is found, in which case ValidateRequest's result is
 * returned.
 */
using System;
using System.Web;
using BRARENEX.Common.Hooks.Interfaces;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRARENEX.Gateways
{
    public partial class eSelectPlus : IGatewaysBase
    {
        public string ParseResponse(string gatewayResponse, string jsonInput)
        {
            string responseCode = "Failed";
            string psStoreId = string.Empty;
            string hpp_key = string.Empty;
            string url = string.Empty;
            int paymentGatewayId = 0;
            int ownerId = 0;
            dynamic jsonData = JsonConvert.DeserializeObject(jsonInput);
            string ownerIdText = jsonData.OwnerID.ToString() ?? "";
            string paymentGatewayIdText = jsonData.PaymentGatewayID.ToString() ?? "";
            // The transaction key comes from the GatewayResponse field of the JSON input, cut at a
            // double quote, not from the gatewayResponse argument.
            string transactionKey = GetValuefromResponse(jsonData.GatewayResponse.ToString(), "transactionKey", "\"");
            if (!string.IsNullOrEmpty(paymentGatewayIdText))
            {
                int.TryParse(paymentGatewayIdText, out paymentGatewayId);
            }
            if (!string.IsNullOrEmpty(ownerIdText))
            {
                int.TryParse(ownerIdText, out ownerId);
            }
            // Settings are gathered only when both IDs parse to positive integers; an OwnerID of
            // "0" or "abc" leaves ownerId at 0, so no URL is set and "Failed" is returned.
            if (paymentGatewayId > 0 && ownerId > 0)
            {
                foreach (var confVariable in jsonData.GatewayConfigs)
                {
                    if (confVariable == null)
                    {
                        continue;
                    }
                    if (confVariable.VariableName == null || confVariable.VariableValue == null)
                    {
                        continue;
                    }
                    // Names match exactly and case-sensitively, and a later entry with the same
                    // name overwrites an earlier one.
                    if (string.Equals(confVariable.VariableName.ToString(), "ps_store_id"))
                    {
                        psStoreId = confVariable.VariableValue;
                    }
                    if (string.Equals(confVariable.VariableName.ToString(), "hpp_key"))
                    {
                        hpp_key = confVariable.VariableValue;
                    }
                    if (string.Equals(confVariable.VariableName.ToString(), "TransactionVerificationURL"))
                    {
                        url = confVariable.VariableValue;
                    }
                }
            }
            // Values are joined without encoding, and missing ones stay empty, as in
            // "ps_store_id=&hpp_key=&transactionKey=abc".
            gatewayResponse = "ps_store_id=" + psStoreId + "&hpp_key=" + hpp_key + "&transactionKey=" + transactionKey;
            if (!string.IsNullOrEmpty(url))
            {
                responseCode = ValidateRequest(gatewayResponse, url);
            }
            return responseCode;
        }
    }
}
