/*
 * Builds a tenant code rule string. A parent tenant takes precedence over subtenants when both
 * apply.
 */
using TELTATRO.Common.Tenancy;

namespace TELTATRO.Identity.UI.Core.Services;

public static class TenantCodeRuleBuilder
{
    public static string BuildTenantCodeRule(Tenant tenant, Tenant parentTenant)
    {
        bool hasParentTenant = parentTenant != null;
        bool hasSubtenants = tenant.SubtenantCodes != null && tenant.SubtenantCodes.Length > 0;

        // Parent P with tenant T gives "P:T". Tenant T with no parent but with subtenants gives
        // "T:*". Otherwise the result is just "T".
        return hasParentTenant
            ? $"{parentTenant.Code}:{tenant.Code}"
            : hasSubtenants
                ? $"{tenant.Code}:*"
                : tenant.Code;
    }
}
