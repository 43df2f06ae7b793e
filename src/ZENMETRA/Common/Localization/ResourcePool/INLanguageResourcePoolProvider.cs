/*
 * Contract that gives the resource pool its extension resource assemblies, connection string,
 * application type, version and tenant.
 */
using System;
using System.Collections.Generic;

namespace ZENMETRA.Common.Localization.ResourcePool
{
    internal interface INLanguageResourcePoolProvider
    {
        List<NLanguageResourceAssemblyInfo> GetExtensionResources();
        string GetConnectionString();
        string GetAppType();
        decimal? GetAppVersion();
        Guid? GetTenantId();
    }
}
