/*
 * Handles a gateway call by passing the JSON input through two by-reference steps and returning
 * the resulting string.
 */
using System.Xml.Serialization;
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    internal partial class PsiGate : IGatewaysBase
    {
        private const string GatewayUrl = "https://staging.psigate.com:7989/Messenger/XMLMessenger";

        public string RequestPaymentGateway(string jsonInput, string jsonConfVars)
        {
            // The second call sees whatever this one writes into jsonInput.
            ConstructRequest(ref jsonInput, jsonConfVars);
            SendRequest(ref jsonInput);
            return jsonInput;
        }
    }
}
