/*
 * Builds a PsiGate XML Order from the request JSON and the gateway configuration JSON. The request
 * is parsed into a dynamic object, and the optional card, customer and address fields are appended
 * as escaped elements in a fixed order. The store credentials are then taken from the
 * configuration list. The finished XML is stored on the object as PostRequest, and the object is
 * serialized back through the ref parameter, so callers read the result from jsonInput.
 */
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;
using System.Web;

namespace BRARENEX.Gateways
{
    internal partial class PsiGate : IGatewaysBase
    {
		/// <summary>
		/// jsonInput is both input and output, while jsonConfVars is only read and needs a
		/// GatewayConfVariables array for any credentials to be included.
		/// </summary>
		private void ConstructRequest(ref string jsonInput, string jsonConfVars)
		{
			string postRequest = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Order>";
			dynamic gatewayData = JsonConvert.DeserializeObject(jsonInput);
			dynamic paymentGatewayConfigVariables = JsonConvert.DeserializeObject(jsonConfVars);
			// An empty or whitespace request URL is replaced by the class-level GatewayUrl, but
			// only when that value is set.
			if (string.IsNullOrWhiteSpace(gatewayData.Url.ToString()) && !string.IsNullOrEmpty(GatewayUrl))
			{
				gatewayData.Url = GatewayUrl;
			}
            if (gatewayData != null && gatewayData.GatewayAmount != null)
            {
                // HtmlEncode escapes characters such as < and & so that a value cannot change the
                // XML structure.
                postRequest += "<Subtotal>" + HttpUtility.HtmlEncode(gatewayData.GatewayAmount.ToString()) + "</Subtotal>";
            }
			// Payment type and card action are written for every order, whatever fields are
			// present.
			postRequest += "<PaymentType>CC</PaymentType>";
			postRequest += "<CardAction>0</CardAction>";
			if (gatewayData != null && gatewayData.CreditCardNo != null)
			{
                postRequest += "<CardNumber>" + HttpUtility.HtmlEncode(gatewayData.CreditCardNo.ToString()) + "</CardNumber>";
			}
			if (gatewayData != null && gatewayData.Month != null)
			{
                postRequest += "<CardExpMonth>" + HttpUtility.HtmlEncode(gatewayData.Month.ToString()) + "</CardExpMonth>";
			}
			if (gatewayData != null && gatewayData.Year != null)
			{
                // The year passes through FormatDate with the "YY" pattern before it is encoded.
                postRequest += "<CardExpYear>" + HttpUtility.HtmlEncode(FormatDate("YY", gatewayData.Year.ToString())) + "</CardExpYear>";
			}
			if (gatewayData != null && gatewayData.Cvv2 != null)
			{
                postRequest += "<CardIDNumber>" + HttpUtility.HtmlEncode(gatewayData.Cvv2.ToString()) + "</CardIDNumber>";
			}
			// The name is written only when both parts exist, so FirstName "Ann" and LastName
			// "Lee" give <Bname>Ann Lee</Bname> and the same text in <Sname>.
			if (gatewayData.FirstName != null && gatewayData.LastName != null)
			{
                postRequest += "<Bname>" + HttpUtility.HtmlEncode(gatewayData.FirstName.ToString()) + " " + HttpUtility.HtmlEncode(gatewayData.LastName.ToString()) + "</Bname>";
                postRequest += "<Sname>" + HttpUtility.HtmlEncode(gatewayData.FirstName.ToString()) + " " + HttpUtility.HtmlEncode(gatewayData.LastName.ToString()) + "</Sname>";
			}
			if (gatewayData != null && gatewayData.BillingAddress1 != null)
			{
                // Each S-prefixed shipping field reuses the billing value written beside it.
                postRequest += "<Baddress1>" + HttpUtility.HtmlEncode(gatewayData.BillingAddress1.ToString()) + "</Baddress1>";
                postRequest += "<Saddress1>" + HttpUtility.HtmlEncode(gatewayData.BillingAddress1.ToString()) + "</Saddress1>";
			}
			if (gatewayData != null && gatewayData.State != null)
			{
                postRequest += "<Bprovince>" + HttpUtility.HtmlEncode(gatewayData.State.ToString()) + "</Bprovince>";
                postRequest += "<Sprovince>" + HttpUtility.HtmlEncode(gatewayData.State.ToString()) + "</Sprovince>";
			}
			if (gatewayData != null && gatewayData.CountryName != null)
			{
                postRequest += "<Bcountry>" + HttpUtility.HtmlEncode(gatewayData.CountryName.ToString()) + "</Bcountry>";
                postRequest += "<Scountry>" + HttpUtility.HtmlEncode(gatewayData.CountryName.ToString()) + "</Scountry>";
			}
			if (gatewayData != null && gatewayData.ZipCode != null)
			{
                postRequest += "<Bpostalcode>" + HttpUtility.HtmlEncode(gatewayData.ZipCode.ToString()) + "</Bpostalcode>";
                postRequest += "<Spostalcode>" + HttpUtility.HtmlEncode(gatewayData.ZipCode.ToString()) + "</Spostalcode>";
			}
			if (gatewayData != null && gatewayData.BillingPhone != null)
			{
                postRequest += "<Phone>" + HttpUtility.HtmlEncode(gatewayData.BillingPhone.ToString()) + "</Phone>";
			}
			if (gatewayData != null && gatewayData.BillingEmail != null)
			{
                postRequest += "<Email>" + HttpUtility.HtmlEncode(gatewayData.BillingEmail.ToString()) + "</Email>";
			}
			dynamic gatewayConfVariables = paymentGatewayConfigVariables.GatewayConfVariables;
			if (gatewayConfVariables != null)
			{
				// Each entry named Passphrase or StoreID appends its element, a repeated name
				// appends it again, and all other names are ignored.
				foreach (dynamic paymentGatewayConfigVariable in gatewayConfVariables)
				{
                    if (paymentGatewayConfigVariable.VariableName != null && paymentGatewayConfigVariable.VariableName == "Passphrase")
                    {
                        postRequest += "<Passphrase>" + HttpUtility.HtmlEncode(paymentGatewayConfigVariable.VariableValue.ToString()) + "</Passphrase>";
                    }
                    if (paymentGatewayConfigVariable.VariableName != null && paymentGatewayConfigVariable.VariableName == "StoreID")
                    {
                        postRequest += "<StoreID>" + HttpUtility.HtmlEncode(paymentGatewayConfigVariable.VariableValue.ToString()) + "</StoreID>";
                    }
				}
			}
			// The root is closed only after every conditional element, including the credentials,
			// has been appended.
			postRequest += "</Order>";
			// Setting PostRequest on the parsed object adds or replaces that key, so it is
			// serialized alongside the original fields.
			gatewayData.PostRequest = postRequest;
			jsonInput = JsonConvert.SerializeObject(gatewayData);
		}
    }
}
