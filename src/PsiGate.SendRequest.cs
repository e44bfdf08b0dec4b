/*
 * Posts a request described by a JSON document and writes the outcome back into that same
 * document. Url and PostRequest drive the HTTP POST. PaymentGatewayID, TransactionKey, OwnerID and
 * AmountToPay build a details string, which ParseResponse gets along with the raw reply. Its JSON
 * output supplies Approved and ErrMsg, which are set on the input object, and that object is
 * serialized back into the ref parameter.
 */
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace BRARENEX.Gateways
{
    internal partial class PsiGate : IGatewaysBase
    {
        private void SendRequest(ref string jsonInput)
        {
            dynamic jsonObject = JsonConvert.DeserializeObject(jsonInput);
            // Stays at this value unless writing the request body throws; the outer catch sets
            // GatewayResponse instead and leaves this unchanged.
            string errorCode = "73500261";
            var response = string.Empty;
            var jsonOutput = string.Empty;
            StreamWriter streamWriter = null;
            HttpWebRequest webRequest = null;
            try
            {
                if (!string.IsNullOrEmpty(jsonObject.Url.ToString()))
                {
                    webRequest = (HttpWebRequest)WebRequest.Create(jsonObject.Url.ToString());
                    webRequest.ContentType = "application/x-www-form-urlencoded";
                    webRequest.Method = "POST";
                    // Counts UTF-8 bytes rather than characters, matching StreamWriter's default
                    // UTF-8 encoding.
                    webRequest.ContentLength = Encoding.UTF8.GetByteCount(jsonObject.PostRequest.ToString());
                    // This setting applies to the whole process, not just this request, and must
                    // be in place before GetRequestStream opens the connection.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    try
                    {
                        streamWriter = new StreamWriter(webRequest.GetRequestStream());
                        streamWriter.Write(jsonObject.PostRequest.ToString());
                    }
                    catch (Exception)
                    {
                        errorCode = "-73500100";
                    }
                    finally
                    {
                        // Closing the writer flushes the body and ends the request stream, which
                        // must happen before GetResponse.
                        if (streamWriter != null)
                        {
                            streamWriter.Close();
                        }
                    }

                    // Runs even after a failed write; an exception here goes to the outer catch
                    // and leaves response empty.
                    using (StreamReader responseStream = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                    {
                        response = responseStream.ReadToEnd();
                        responseStream.Close();
                    }
                }
            }
            catch (Exception)
            {
                jsonObject.GatewayResponse = "-73500200";
            }
            string paymentDetails = string.Empty;
            if (!string.IsNullOrEmpty(response))
            {
                jsonObject.GatewayResponse = response;
                paymentDetails = "";
                // Each field is added as name=value& only when present and, for numbers, positive.
                // For example, gateway 5, transaction T1, owner 0 and amount 12.50 give
                // GatewayId=5&TransactionId=T1&AmountToPay=12.50&.
                if (!string.IsNullOrEmpty(jsonObject.PaymentGatewayID.ToString()) && int.Parse(jsonObject.PaymentGatewayID.ToString()) > 0)
                {
                    paymentDetails += string.Format("{0}={1}&", "GatewayId", jsonObject.PaymentGatewayID.ToString());
                }
                if (!string.IsNullOrEmpty(jsonObject.TransactionKey.ToString()))
                {
                    paymentDetails += string.Format("{0}={1}&", "TransactionId", jsonObject.TransactionKey.ToString());
                }
                if (!string.IsNullOrEmpty(jsonObject.OwnerID.ToString()) && int.Parse(jsonObject.OwnerID.ToString()) > 0)
                {
                    paymentDetails += string.Format("{0}={1}&", "OwnerId", jsonObject.OwnerID.ToString());
                }
                if (!string.IsNullOrEmpty(jsonObject.AmountToPay.ToString()) && decimal.Parse(jsonObject.AmountToPay.ToString()) > 0)
                {
                    paymentDetails += string.Format("{0}={1}&", "AmountToPay", jsonObject.AmountToPay.ToString());
                }

                jsonOutput = ParseResponse(paymentDetails, response);
            }

            dynamic gatewayObject = JsonConvert.DeserializeObject(jsonOutput);

            // If gatewayObject is null, the null-conditional leaves Result and ErrorDesc null
            // instead of throwing.
            jsonObject.Result = gatewayObject?.Approved.ToString();
            jsonObject.ErrorDesc = gatewayObject?.ErrMsg.ToString();
            jsonObject.ErrorCode = errorCode;
            jsonInput = JsonConvert.SerializeObject(jsonObject);
        }
    }
}
