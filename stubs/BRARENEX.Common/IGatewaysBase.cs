// Stand-in for the host application's BRARENEX.Common library, which can't be had here:
// only the interface that the host calls and every gateway implements.
namespace BRARENEX.Common.Hooks.Interfaces
{
    public interface IGatewaysBase
    {
        string RequestPaymentGateway(string jsonInput, string jsonConfVars);

        string ParseResponse(string gatewayResponse, string jsonInput);
    }
}
