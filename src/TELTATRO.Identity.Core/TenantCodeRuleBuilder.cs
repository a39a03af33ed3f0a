/*
 * Builds a colon-joined code rule from a tenant's code, prefixed by the parent's code when given.
 */
using TELTATRO.Common.Tenancy;

namespace TELTATRO.Identity.Core;

public static class TenantCodeRuleBuilder
{
    public static string BuildTenantCodeRule(Tenant tenant, Tenant? parentTenant)
    {
        // Parent "A" with tenant "B" gives "A:B"; with no parent, tenant "B" gives "B:*".
        return parentTenant != null ? $"{parentTenant.Code}:{tenant.Code}" : tenant.Code + ":*";
    }
}
