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
            string psstoreid = string.Empty;
            string hpp_key = string.Empty;
            string url = string.Empty;
            int paymentGatewayId = 0;
            int OwnerId = 0;
            dynamic jsonData = JsonConvert.DeserializeObject(jsonInput);
            string ownerIdText = jsonData.OwnerID.ToString() ?? "";
            string paymentGatewayIdText = jsonData.PaymentGatewayID.ToString() ?? "";
            string transactionKey = GetValuefromResponse(jsonData.GatewayResponse.ToString(), "transactionKey", "\"");
            if (!string.IsNullOrEmpty(paymentGatewayIdText))
            {
                int.TryParse(paymentGatewayIdText, out paymentGatewayId);
            }
            if (!string.IsNullOrEmpty(ownerIdText))
            {
                int.TryParse(ownerIdText, out OwnerId);
            }
            if (paymentGatewayId > 0 && OwnerId > 0)
            {
                foreach (var key in jsonData.GatewayConfigs)
                {
                    if (key == null)
                    {
                        continue;
                    }
                    if (key.VariableName == null || key.VariableValue == null)
                    {
                        continue;
                    }
                    if (string.Equals(key.VariableName.ToString(), "ps_store_id"))
                    {
                        psstoreid = key.VariableValue;
                    }
                    if (string.Equals(key.VariableName.ToString(), "hpp_key"))
                    {
                        hpp_key = key.VariableValue;
                    }
                    if (string.Equals(key.VariableName.ToString(), "TransactionVerificationURL"))
                    {
                        url = key.VariableValue;
                    }
                }
            }
            gatewayResponse = "ps_store_id=" + psstoreid + "&hpp_key=" + hpp_key + "&transactionKey=" + transactionKey;
            if (!string.IsNullOrEmpty(url))
            {
                responseCode = ValidateRequest(gatewayResponse, url);
            }
            return responseCode;
        }
    }
}
