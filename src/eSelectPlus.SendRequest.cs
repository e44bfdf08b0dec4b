/*
 * Posts a form-encoded body to a URL taken from a JSON document, stores the reply and an error
 * code in that document, and builds a query-style summary of the payment fields. The document is
 * serialized once so ParseResponse sees the reply and code, then serialized again after its Result
 * is set and handed back through the ref parameter.
 */
using System;
using Newtonsoft.Json;
namespace BRARENEX.Gateways
{
    using System.Net;
    using System.Net.Security;
    using BRARENEX.Common.Hooks.Interfaces;
    using System.Web;
    using System.IO;
    public partial class eSelectPlus : IGatewaysBase
    {
        private void SendRequest(ref string jsonInput)
        {
            dynamic data = JsonConvert.DeserializeObject(jsonInput);
            HttpWebRequest request = null;
            string paymentDetails = "";
            string gatewayCode = "73500261";
            string gatewayResponse = "";
            StreamWriter requestWriter = null;
            try
            {
                // With an empty URL nothing is sent, the reply stays empty and no payment summary
                // is built.
                if (!string.IsNullOrEmpty(data.Url.ToString()))
                {
                    request = (HttpWebRequest)WebRequest.Create(data.Url.ToString());
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";
                    request.ContentLength = data.PostRequest.ToString().Length;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    try
                    {
                        requestWriter = new StreamWriter(request.GetRequestStream());
                        requestWriter.Write(data.PostRequest.ToString());
                    }
                    catch (Exception)
                    {
                        // A failed write only changes the error code; the response is still read
                        // below.
                        gatewayCode = "-73500100";
                    }
                    finally
                    {
                        if (requestWriter != null)
                        {
                            requestWriter.Close();
                        }
                    }
                    using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        gatewayResponse = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Failures outside the write step, such as reading the response, store this code
                // as the reply, so the summary below is still built.
                gatewayResponse = "-73500200";
            }
            if (!string.IsNullOrEmpty(gatewayResponse))
            {
                data.GatewayResponse = gatewayResponse;
                // Each present field appends "name=value&", so ID 5, key abc, owner 0 and amount
                // 12.50 give "GatewayId=5&TransactionId=abc&AmountToPay=12.50&"; a non-numeric ID
                // throws here, outside the try, and reaches the caller.
                if (!string.IsNullOrEmpty(data.PaymentGatewayID.ToString()) && int.Parse(data.PaymentGatewayID.ToString()) > 0)
                {
                    paymentDetails += $"GatewayId={data.PaymentGatewayID.ToString()}&";
                }
                if (!string.IsNullOrEmpty(data.TransactionKey.ToString()))
                {
                    paymentDetails += $"TransactionId={data.TransactionKey.ToString()}&";
                }
                if (!string.IsNullOrEmpty(data.OwnerID.ToString()) && int.Parse(data.OwnerID.ToString()) > 0)
                {
                    paymentDetails += $"OwnerId={data.OwnerID.ToString()}&";
                }
                if (!string.IsNullOrEmpty(data.AmountToPay.ToString()) && decimal.Parse(data.AmountToPay.ToString()) > 0)
                {
                    paymentDetails += $"AmountToPay={data.AmountToPay.ToString()}&";
                }
            }
            data.ErrorCode = gatewayCode;
            // Serializing here gives ParseResponse the JSON with the reply and error code already
            // set.
            jsonInput = JsonConvert.SerializeObject(data);
            data.Result = ParseResponse(paymentDetails, jsonInput);
            jsonInput = JsonConvert.SerializeObject(data);
        }
    }
}
