/*
 * Registers the payment gateway classes with Autofac, each under a display-name key, so callers
 * can resolve the matching IGatewaysBase implementation by that name.
 */
#region ========== REFERENCED NAMESPACES ==========


using Autofac;
using System.Reflection;

using BRARENEX.Common.Hooks.Interfaces;


#endregion

namespace BRARENEX.Gateways
{
    [Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class GatewaysModule : Autofac.Module
	{
		protected override void Load(ContainerBuilder builder)
		{
            // Resolving by a name not listed here, including one differing only in case or
            // spacing, finds no registration.
            builder.RegisterType<AuthdotNet>().Named<IGatewaysBase>("Authorize.Net");
            builder.RegisterType<PayPal>().Named<IGatewaysBase>("PayPal");
            builder.RegisterType<BeanStream>().Named<IGatewaysBase>("Beanstream");
            builder.RegisterType<eSelectPlus>().Named<IGatewaysBase>("eSelect Plus");
            builder.RegisterType<PsiGate>().Named<IGatewaysBase>("PSiGate");
			
		}
	}
}
