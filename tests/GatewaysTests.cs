/*
 * Resolve builds a new Autofac container from GatewaysModule on every call and looks a gateway up
 * by its registration name; Sample reads files from a samples folder under the test output
 * directory. ChargeTests uses both helpers.
 */
using System;
using System.IO;
using Autofac;
using BRARENEX.Common.Hooks.Interfaces;
using BRARENEX.Gateways;
using Xunit;

namespace BRARENEX.Gateways.Tests
{
    public class GatewaysTests
    {
        // The container as the host (and example/Program.cs) builds it.
        internal static IGatewaysBase Resolve(string name)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<GatewaysModule>();
            return builder.Build().ResolveNamed<IGatewaysBase>(name);
        }

        internal static string Sample(string file) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "samples", file));

        [Theory]
        [InlineData("Authorize.Net", "AuthdotNet")]
        [InlineData("PayPal", "PayPal")]
        [InlineData("Beanstream", "BeanStream")]
        [InlineData("eSelect Plus", "eSelectPlus")]
        [InlineData("PSiGate", "PsiGate")]
        public void ModuleResolvesEachGatewayByName(string name, string className)
        {
            // The registration name and the class name differ, for example "Authorize.Net"
            // resolves to AuthdotNet.
            Assert.Equal(className, Resolve(name).GetType().Name);
        }

        [Fact]
        public void PayPalCheckoutReturnsAFormForTheBrowser()
        {
            dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(
                Resolve("PayPal").RequestPaymentGateway(Sample("paypal-request.json"), Sample("paypal-conf.json")));
            string form = result.PostRequest;

            Assert.StartsWith("<form name=\"PayPal\" action=\"https://www.sandbox.paypal.com/cgi-bin/webscr\" method=\"post\">", form);
            Assert.Contains("<input type=\"hidden\" name=\"amount\" value=\"10.50\" />", form);
            Assert.Contains("<input type=\"hidden\" name=\"business\" value=\"seller@example.com\" />", form);
            // The finished form must carry neither the TAMPER_PROOF_SEAL nor the ReturnPage text.
            Assert.DoesNotContain("TAMPER_PROOF_SEAL", form);
            Assert.DoesNotContain("ReturnPage", form);
            // The form includes a .submit() call, so the browser can post it on to PayPal.
            Assert.Contains(".submit();", form);
            // For a checkout, the answer's GatewayResponse is null.
            Assert.Null(result.GatewayResponse);
        }
    }
}
