using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Stubs;
using Xunit;
using static BRARENEX.Gateways.Tests.GatewaysTests;

namespace BRARENEX.Gateways.Tests
{
    // The charge and verification jobs, through the container, against the gateways stand-in on a free port.
    public class ChargeTests
    {
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // The example's sample files, pointed at the given port instead of the example's 8650.
        static string Sample(string file, int port) => GatewaysTests.Sample(file).Replace("127.0.0.1:8650", "127.0.0.1:" + port);

        /// <summary>
        /// The optional from/to pair is a plain substring replacement in the request JSON, which
        /// lets a case change one field of the shared sample.
        /// </summary>
        static dynamic Charge(string gateway, string sample, bool approve, string from = null, string to = null)
        {
            int port = FreePort();
            // With this fixed passcode, a Beanstream charge is approved only when the gateway
            // sends an Authorization header equal to "Passcode beanstream-api-passcode" and
            // Approve is true.
            using (new GatewayStandIn(port) { Approve = approve, BeanstreamPasscode = "beanstream-api-passcode" })
            {
                string request = Sample(sample + "-request.json", port);
                if (from != null)
                {
                    request = request.Replace(from, to);
                }
                return JsonConvert.DeserializeObject(Resolve(gateway).RequestPaymentGateway(request, Sample(sample + "-conf.json", port)));
            }
        }

        [Theory]
        [InlineData(true, "Approved")]
        [InlineData(false, "Failed")]
        public void AuthorizeNetChargeFollowsTheResponseCode(bool approve, string result)
        {
            dynamic answer = Charge("Authorize.Net", "authorize", approve);
            Assert.Equal(result, (string)answer.Result);
            // PostRequest holds the form body the gateway sent; the & on each side keeps a longer
            // value from matching the amount and expiry fields.
            Assert.Contains("&x_amount=10.50&x_exp_date=122027&", (string)answer.PostRequest);
        }

        // PaymentGatewayID 5 and 1 would each flip the verdict if it were read instead of trnApproved.
        [Theory]
        [InlineData(true, "5", "Approved")]
        [InlineData(false, "1", "Failed")]
        public void BeanstreamChargeFollowsTrnApproved(bool approve, string paymentGatewayId, string result)
        {
            dynamic answer = Charge("Beanstream", "beanstream", approve, "\"PaymentGatewayID\": 3", "\"PaymentGatewayID\": " + paymentGatewayId);
            Assert.Equal(result, (string)answer.Result);
            Assert.Contains("&trnAmount=10.50&trnExpYear=27&", (string)answer.PostRequest);
        }

        // A name beyond Latin-1 makes the XML order longer in bytes than in characters.
        [Theory]
        [InlineData(true, "APPROVED", "")]
        [InlineData(false, "DECLINED", "Transaction declined by the card issuer")]
        public void PsiGateChargeGivesResultAndErrorDesc(bool approve, string result, string errorDesc)
        {
            dynamic answer = Charge("PSiGate", "psigate", approve, "\"Jane\"", "\"Łucja\"");
            Assert.Equal(result, (string)answer.Result);
            Assert.Equal(errorDesc, (string)answer.ErrorDesc);
        }

        [Theory]
        [InlineData("\"OwnerID\": 1", "Approved")]
        [InlineData("\"OwnerID\": 0", "Failed")]
        public void ESelectPlusChargeIsVerifiedWithThePageKey(string ownerId, string result)
        {
            // Approve stays true in both cases, so only the changed OwnerID can turn the result
            // into Failed.
            dynamic answer = Charge("eSelect Plus", "eselectplus", true, "\"OwnerID\": 1", ownerId);
            Assert.Equal(result, (string)answer.Result);
        }

        [Theory]
        [InlineData(true, "approved")]
        [InlineData(false, "INVALID")]
        public void PayPalIpnIsPostedBackForValidation(bool approve, string result)
        {
            int port = FreePort();
            using (new GatewayStandIn(port) { Approve = approve })
            {
                Assert.Equal(result, Resolve("PayPal").ParseResponse(GatewaysTests.Sample("paypal-ipn.txt"), Sample("paypal-request.json", port)));
            }
        }

        // PSiGate has no verdict to give for an answer that never came.
        [Theory]
        [InlineData("Authorize.Net", "authorize", "Failed")]
        [InlineData("PSiGate", "psigate", null)]
        public void GatewayThatNothingAnswersFails(string gateway, string sample, string result)
        {
            string request = Sample(sample + "-request.json", FreePort());
            dynamic answer = JsonConvert.DeserializeObject(Resolve(gateway).RequestPaymentGateway(request, GatewaysTests.Sample(sample + "-conf.json")));
            Assert.Equal(result, (string)answer.Result);
            // Both gateways report the same GatewayResponse code when no answer arrives, even
            // though their Result values differ.
            Assert.Equal("-73500200", (string)answer.GatewayResponse);
        }
    }
}
