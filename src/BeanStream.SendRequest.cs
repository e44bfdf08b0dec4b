/*
 * Posts a form-encoded request to a URL read from a JSON payload and writes the outcome back into
 * that payload. SendRequest deserializes jsonInput into a dynamic object, reads Url, Passcode and
 * PostRequest from it, sends the POST and reads the reply body. When reply text exists, it is
 * stored as GatewayResponse, and payment fields are joined into a string that ParseResponse turns
 * into Result. ErrorCode is then set and the object is serialized back through the ref parameter.
 */
using System;
using System.IO;
using System.Net;
using BRARENEX.Common.Hooks.Interfaces;
using Autofac;
namespace BRARENEX.Gateways
{
    public partial class BeanStream : IGatewaysBase
    {
        void SendRequest(ref string jsonInput)
        {
            dynamic inputs = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonInput);
            // This default is kept unless writing the request body throws.
            string errorCode = "73500261";
            string postResponse = "";
            StreamWriter myWriter = null; //it will store the Posted Data 
            HttpWebRequest objRequest = null;
            try
            {
                // An empty Url skips the exchange, so postResponse stays empty and neither
                // GatewayResponse nor Result is set.
                if (!string.IsNullOrEmpty(inputs.Url.ToString()))
                {
                    objRequest = (HttpWebRequest)WebRequest.Create(inputs.Url.ToString());
                    objRequest.Headers[HttpRequestHeader.Authorization] = "Passcode " + inputs.Passcode;
                    objRequest.ContentType = "application/x-www-form-urlencoded";
                    objRequest.Method = "POST";
                    objRequest.ContentLength = inputs.PostRequest.ToString().Length;

                    // This setting is process-wide and is set before the stream opens, so the
                    // handshake may use any listed version.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    try
                    {
                        myWriter = new StreamWriter(objRequest.GetRequestStream());
                        myWriter.Write(inputs.PostRequest.ToString());

                    }
                    catch (Exception)
                    {
                        errorCode = "-73500100";
                    }
                    finally
                    {
                        myWriter.Close();
                    }
                    using (var sr = new StreamReader(objRequest.GetResponse().GetResponseStream()))
                    {
                        postResponse = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any outer failure puts this code into postResponse, so it still passes through
                // ParseResponse as the response text.
                postResponse = "-73500200";
            }



            if (!string.IsNullOrEmpty(postResponse))
            {
                inputs.GatewayResponse = postResponse;

                var paymentDetails = "";
                // Fields are appended as name=value& only when present and, for numbers, positive;
                // GatewayId 5 and TransactionKey abc give "GatewayId=5&TransactionId=abc&".
                if (!string.IsNullOrEmpty(inputs.PaymentGatewayID.ToString()) && (int.Parse(inputs.PaymentGatewayID.ToString()) > 0)) paymentDetails += String.Format("{0}={1}&", "GatewayId", inputs.PaymentGatewayID.ToString());


                if (!string.IsNullOrEmpty(inputs.TransactionKey.ToString())) paymentDetails += String.Format("{0}={1}&", "TransactionId", inputs.TransactionKey.ToString());

                if (!string.IsNullOrEmpty(inputs.OwnerID.ToString()) && (int.Parse(inputs.OwnerID.ToString()) > 0)) paymentDetails += String.Format("{0}={1}&", "OwnerId", inputs.OwnerID.ToString());

                if (!string.IsNullOrEmpty(inputs.AmountToPay.ToString()) && (decimal.Parse(inputs.AmountToPay.ToString()) > 0)) paymentDetails += String.Format("{0}={1}&", "AmountToPay", inputs.AmountToPay.ToString());


                inputs.Result = ParseResponse(paymentDetails, postResponse);
            }
            // ErrorCode is written on every path, even when no response was received.
            inputs.ErrorCode = errorCode;
            jsonInput = Newtonsoft.Json.JsonConvert.SerializeObject(inputs);
        }
    }
}
