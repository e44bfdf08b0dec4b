/*
 * Reads the JSON payload's GatewayConfVariables list and concatenates the values of entries named
 * "send-ipn" that are flagged for posting, returning an empty string when the list is absent.
 */
namespace BRARENEX.Gateways
{
using BRARENEX.Common.Hooks.Interfaces;
using System.Web;
using Autofac;
using Newtonsoft.Json;

    public partial class eSelectPlus : IGatewaysBase
    {
        private string AppendWithRequest(string jsonVariables)
        {
            var appendedValues = string.Empty;
            dynamic data = JsonConvert.DeserializeObject(jsonVariables);
            dynamic confVariables = data.GatewayConfVariables;
            if (confVariables != null)
            {
                for (var i = 0; i < confVariables.Count; i++)
                {
                    // IsPost is compared as text, so a JSON boolean true (rendered "True") passes
                    // while a string "true" does not.
                    if (!string.IsNullOrEmpty((string)confVariables[i].VariableName) && confVariables[i].IsPost.ToString() == "True" && confVariables[i].VariableName != "TAMPER_PROOF_SEAL")
                    {
                        if (!string.IsNullOrEmpty((string)confVariables[i].VariableValue) && confVariables[i].VariableName == "send-ipn")
                        {
                            // Values are joined with no separator: two matching entries "a" and
                            // "b" give "ab".
                            appendedValues += confVariables[i].VariableValue;
                        }
                    }
                }
            }
            return appendedValues;
        }
    }
}
