// The host's part of the gateway hooks, and no more: it loads GatewaysModule into an Autofac container,
// resolves the gateway named on the command line and calls it with the JSON read from the files given.
//   dotnet run --project example -- GATEWAY REQUEST_FILE CONF_FILE          (RequestPaymentGateway)
//   dotnet run --project example -- GATEWAY --parse RESPONSE_FILE REQUEST_FILE  (ParseResponse)
using Autofac;
using BRARENEX.Common.Hooks.Interfaces;
using BRARENEX.Gateways;

if (args.Length < 3 || (args[1] == "--parse" && args.Length < 4))
{
    Console.Error.WriteLine("usage: GATEWAY REQUEST_FILE CONF_FILE | GATEWAY --parse RESPONSE_FILE REQUEST_FILE");
    return 2;
}
var builder = new ContainerBuilder();
builder.RegisterModule<GatewaysModule>();
using var container = builder.Build();
var gateway = container.ResolveNamed<IGatewaysBase>(args[0]);
Console.WriteLine(args[1] == "--parse"
    ? gateway.ParseResponse(File.ReadAllText(args[2]), File.ReadAllText(args[3]))
    : gateway.RequestPaymentGateway(File.ReadAllText(args[1]), File.ReadAllText(args[2])));
return 0;
