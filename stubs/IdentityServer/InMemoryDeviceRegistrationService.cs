// Stand-in device store of the identity server stand-in: the registrations come from the "Seed:Devices"
// settings and live in memory; PINs are kept hashed only.
using Microsoft.AspNetCore.Identity;
using TELTATRO.Identity.Core.Identity;

namespace IdentityServer;

public class InMemoryDeviceRegistrationService : IDeviceRegistrationService
{
    private class Device
    {
        public DeviceRegistration Registration { get; init; }
        public string PinHash { get; init; }
        public DateTime? LastUsedUtc { get; set; }
    }

    private readonly Dictionary<string, Device> _devices = new();
    private readonly PasswordHasher<DeviceRegistration> _hasher = new();
    private readonly ILogger<InMemoryDeviceRegistrationService> _logger;

    public InMemoryDeviceRegistrationService(IConfiguration configuration, ILogger<InMemoryDeviceRegistrationService> logger)
    {
        _logger = logger;
        foreach (var section in configuration.GetSection("Seed:Devices").GetChildren())
        {
            var registration = section.Get<DeviceRegistration>();
            _devices[section["DeviceId"]] = new Device
            {
                Registration = registration,
                PinHash = _hasher.HashPassword(registration, section["Pin"])
            };
        }
    }

    public Task<DeviceRegistration> GetDeviceRegistrationAsync(string deviceId) =>
        Task.FromResult(_devices.TryGetValue(deviceId, out var device) ? device.Registration : null);

    public Task<bool> ValidatePinAsync(string deviceId, string pin) =>
        Task.FromResult(_devices.TryGetValue(deviceId, out var device)
            && _hasher.VerifyHashedPassword(device.Registration, device.PinHash, pin) != PasswordVerificationResult.Failed);

    public Task UpdateLastUsedAsync(string deviceId)
    {
        if (_devices.TryGetValue(deviceId, out var device))
        {
            device.LastUsedUtc = DateTime.UtcNow;
            _logger.LogInformation("Device {DeviceId} last used at {LastUsedUtc:O}", deviceId, device.LastUsedUtc);
        }
        return Task.CompletedTask;
    }
}
