/*
 * Sends a payment request held in a JSON string as a form-encoded POST and writes the outcome back
 * into that JSON. SendRequest reads Url and PostRequest from the deserialized dynamic object and
 * posts the body. It then reads the reply, collects the payment fields into a query-style string
 * and passes both to ParseResponse. The reply, the result and an error code go back onto the
 * object, which is serialized into the ref argument.
 */
using BRARENEX.Common.Hooks.Interfaces;
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    public partial class AuthdotNet : IGatewaysBase
    {
        //send the request now
        void SendRequest(ref string jsonInput)
        {
            dynamic requestObject = JsonConvert.DeserializeObject(jsonInput);
            // Keeps this default unless writing the body throws; it is copied to ErrorCode on
            // every path that reaches the end.
            string errorCode = "73500261";
            string postResponse = "";
            StreamWriter requestWriter = null;
            HttpWebRequest webRequest = null;
            try
            {
                if (!string.IsNullOrEmpty(requestObject.Url.ToString()))
                {
                    webRequest = (HttpWebRequest)WebRequest.Create(requestObject.Url.ToString());
                    webRequest.ContentType = "application/x-www-form-urlencoded";
                    webRequest.Method = "POST";
                    webRequest.ContentLength = requestObject.PostRequest.ToString().Length;
                    
                    // This setting is process-wide through ServicePointManager and is made before
                    // the request stream is opened.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    try
                    {
                        requestWriter = new StreamWriter(webRequest.GetRequestStream());
                        requestWriter.Write(requestObject.PostRequest.ToString());
                    }
                    catch (Exception)
                    {
                        // A failed write only changes errorCode; the code still goes on to read
                        // the response.
                        errorCode = "-73500100";
                    }
                    finally
                    {
                        requestWriter.Close();
                    }

                    using (var sr = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                    {
                        postResponse = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in the outer block stores a fixed code in postResponse, so the block
                // below still runs and hands that code to ParseResponse.
                postResponse = "-73500200";
            }
            if (!string.IsNullOrEmpty(postResponse))
            {
                requestObject.GatewayResponse = postResponse;
                var paymentDetails = string.Empty;
                // Each field is added as name=value& only when present and, for numbers, above
                // zero; GatewayId 5 with TransactionKey abc gives GatewayId=5&TransactionId=abc&.
                if (!string.IsNullOrEmpty(requestObject.PaymentGatewayID.ToString()) && int.Parse(requestObject.PaymentGatewayID.ToString()) > 0)
                {
                    paymentDetails += String.Format("{0}={1}&", "GatewayId", requestObject.PaymentGatewayID.ToString());
                }
                if (!string.IsNullOrEmpty(requestObject.TransactionKey.ToString()))
                {
                    paymentDetails += String.Format("{0}={1}&", "TransactionId", requestObject.TransactionKey.ToString());
                }
                if (!string.IsNullOrEmpty(requestObject.OwnerID.ToString()) && int.Parse(requestObject.OwnerID.ToString()) > 0)
                {
                    paymentDetails += String.Format("{0}={1}&", "OwnerId", requestObject.OwnerID.ToString());
                }
                if (!string.IsNullOrEmpty(requestObject.AmountToPay.ToString()) && decimal.Parse(requestObject.AmountToPay.ToString()) > 0)
                {
                    paymentDetails += String.Format("{0}={1}&", "AmountToPay", requestObject.AmountToPay.ToString());
                }
                requestObject.Result = ParseResponse(paymentDetails, postResponse);
            }
            requestObject.ErrorCode = errorCode;
            // The caller gets the result only through this ref assignment.
            jsonInput = JsonConvert.SerializeObject(requestObject);
        }
    }
}
