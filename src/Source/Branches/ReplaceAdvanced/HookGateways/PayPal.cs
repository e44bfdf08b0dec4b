using Autofac;
using BRARENEX.Common.Hooks.Interfaces;
using Newtonsoft.Json;

namespace BRARENEX.Gateways
{
    public partial class PayPal : IGatewaysBase
    {
    }
}
