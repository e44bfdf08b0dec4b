// Stand-in for the payment gateways (Authorize.Net, Beanstream, eSelect Plus's hosted page and its
// verification, PSiGate, PayPal's IPN validation): billing services that can't be had here. One small
// HTTP server on 127.0.0.1, a path for each, answering in the shape that each gateway's code reads back,
// its fields computed from the request. It answers unpaid (declined, Valid-Declined, INVALID) unless the
// test that started it in-process sets Approve; its own start has no switch for that.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace Stubs
{
    public class GatewayStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string[]> pageKeys = new ConcurrentDictionary<string, string[]>();
        private int lastTransactionId = 100000;

        public bool Approve { get; set; }

        // The API passcode that Beanstream holds for the merchant; a charge sent without it is declined.
        public string BeanstreamPasscode { get; set; }

        public GatewayStandIn(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (new GatewayStandIn(int.Parse(args[0])))
            {
                Console.WriteLine("Gateway stand-in on http://127.0.0.1:" + args[0] + "/ (answers unpaid); Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => listener.Close();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string answer = Answer(context.Request.Url.AbsolutePath, body, context.Request.Headers["Authorization"]);
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Each verdict comes from the Approve flag (and, for Beanstream, the Authorization header)
        /// rather than from the card number or amount sent, unlike the real gateways, which decide
        /// on the card; amounts and order fields are only echoed back.
        /// </summary>
        private string Answer(string path, string body, string authorization)
        {
            var form = HttpUtility.ParseQueryString(body);
            string transactionId = Interlocked.Increment(ref lastTransactionId).ToString();
            switch (path)
            {
                case "/authorize.net":
                    return string.Join(",", Approve ? "1" : "2", "1", Approve ? "1" : "2",
                        Approve ? "This transaction has been approved." : "This transaction has been declined.",
                        Approve ? "A" + transactionId : "", "Y", transactionId, form["x_invoice_num"], form["x_description"], form["x_amount"]);
                case "/beanstream":
                    bool approved = Approve && authorization == "Passcode " + BeanstreamPasscode;
                    return "trnApproved=" + (approved ? "1" : "0") + "&trnId=" + transactionId
                        + "&messageText=" + (approved ? "Approved" : "DECLINED") + "&trnOrderNumber="
                        + HttpUtility.UrlEncode(form["trnOrderNumber"]) + "&trnAmount=" + HttpUtility.UrlEncode(form["trnAmount"]);
                case "/eselectplus":
                    string key = "hpp" + Guid.NewGuid().ToString("N");
                    pageKeys[key] = new[] { form["ps_store_id"], form["hpp_key"], form["order_id"], form["charge_total"], transactionId };
                    return "<html><body><form method=\"post\"><input type=\"hidden\" id=\"transactionKey\" value=\""
                        + key + "\"></form></body></html>";
                case "/eselectplus/verify":
                    string[] page;
                    bool known = pageKeys.TryGetValue(form["transactionKey"] ?? "", out page)
                        && page[0] == form["ps_store_id"] && page[1] == form["hpp_key"];
                    return "order_id=" + HttpUtility.UrlEncode(known ? page[2] : "") + "&response_code=" + (known && Approve ? "027" : "null")
                        + "&charge_total=" + (known ? page[3] : "") + "&txn_num=" + (known ? page[4] : "")
                        + "&status=" + (!known ? "Invalid" : Approve ? "Valid-Approved" : "Valid-Declined");
                case "/psigate":
                    XElement order = XDocument.Parse(body).Root;
                    return new XDocument(new XElement("Result",
                        new XElement("OrderID", "PSI-" + transactionId),
                        new XElement("Approved", Approve ? "APPROVED" : "DECLINED"),
                        new XElement("ReturnCode", Approve ? "Y:" + transactionId + ":0abcde:M:X:YYY" : "N:TESTDECLINE"),
                        new XElement("ErrMsg", Approve ? "" : "Transaction declined by the card issuer"),
                        new XElement("FullTotal", decimal.Parse((string)order.Element("Subtotal") ?? "0", CultureInfo.InvariantCulture).ToString("F2", CultureInfo.InvariantCulture)))).ToString();
                case "/paypal":
                    // The answer depends only on Approve and on the body ending with
                    // &cmd=_notify-validate; the real PayPal checks that the posted-back message
                    // is one it sent.
                    return Approve && body.EndsWith("&cmd=_notify-validate") ? "VERIFIED" : "INVALID";
            }
            return null;
        }
    }
}
