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
            var HTMLDATAToDB = string.Empty;
            dynamic data = JsonConvert.DeserializeObject(jsonVariables);
            dynamic theArray = data.GatewayConfVariables;
            if (theArray != null)
            {
                for (var i = 0; i < theArray.Count; i++)
                {
                    if (!string.IsNullOrEmpty((string)theArray[i].VariableName) && theArray[i].IsPost.ToString() == "True" && theArray[i].VariableName != "TAMPER_PROOF_SEAL")
                    {
                        if (!string.IsNullOrEmpty((string)theArray[i].VariableValue) && theArray[i].VariableName == "send-ipn")
                        {
                            HTMLDATAToDB += theArray[i].VariableValue;
                        }
                    }
                }
            }
            return HTMLDATAToDB;
        }
    }
}
