#region ========== REFERENCED NAMESPACES ==========

// Reference required Third Party DLLs
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Xml.Schema;
using Newtonsoft.Json; // Reference: Newtonsoft.json
using Newtonsoft.Json.Linq; // Reference: Newtonsoft.json

// Reference required DLLs
using BRARENEX.Common.Hooks.Interfaces;

#endregion

namespace BRARENEX.Gateways
{
    public partial class AuthdotNet: IGatewaysBase
    {
    }
}
