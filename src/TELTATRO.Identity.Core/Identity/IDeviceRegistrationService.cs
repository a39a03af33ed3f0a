using System.Threading.Tasks;

namespace TELTATRO.Identity.Core.Identity
{
    /// <summary>
    /// Device registrations the "device_pin" grant checks; the identity server that loads the grant
    /// hands in the implementation.
    /// </summary>
    public interface IDeviceRegistrationService
    {
        /// <summary>
        /// Returns null when no device is registered under the id.
        /// </summary>
        Task<DeviceRegistration> GetDeviceRegistrationAsync(string deviceId);

        Task<bool> ValidatePinAsync(string deviceId, string pin);

        Task UpdateLastUsedAsync(string deviceId);
    }
}
