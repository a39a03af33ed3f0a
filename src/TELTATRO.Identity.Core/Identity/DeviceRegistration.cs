namespace TELTATRO.Identity.Core.Identity
{
    /// <summary>
    /// A mobile device registered to a user within a tenant.
    /// </summary>
    public class DeviceRegistration
    {
        public string UserID { get; set; }
        public string TenantCode { get; set; }
        public string DeviceNumber { get; set; }
        public bool IsActive { get; set; }
    }
}
