/*
 * Enumerates the service registry kinds; only a Eureka server is listed.
 */
namespace ZENMETRA.Common.Types.Settings.ServiceRegistry
{
    internal enum ServiceRegistryTypes
    {
        EurekaServer
    }
}
