/*
 * Checks DevicePinGrantValidator, the device_pin extension grant, against a real ASP.NET Core
 * Identity stack on an in-memory database and an in-memory device registry. Validate builds a
 * fresh service provider on each call, creates an active user ann, registers three devices sharing
 * pin 1234, runs the validator on the raw device_id and pin, and returns the context. A good
 * request must yield a subject with device claims and mark the device as used, and every refusal
 * must look the same.
 */
using System.Collections.Specialized;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.Identity.Core.Identity;
using TELTATRO.Identity.Core.MobileDevice;
using TELTATRO.Identity.DataAccess.Model;

namespace Security.Tests;

public class DevicePinGrantValidatorTests
{
    /// <summary>
    /// A device lookup misses with null, and the pin check fails for an unknown device.
    /// UpdateLastUsedAsync only appends to Used, which shows whether a sign-in went through.
    /// </summary>
    private sealed class Devices : IDeviceRegistrationService
    {
        public readonly Dictionary<string, (DeviceRegistration Registration, string Pin)> Registered = new();
        public readonly List<string> Used = new();

        public Task<DeviceRegistration> GetDeviceRegistrationAsync(string deviceId) =>
            Task.FromResult(Registered.TryGetValue(deviceId, out var d) ? d.Registration : null);

        public Task<bool> ValidatePinAsync(string deviceId, string pin) =>
            Task.FromResult(Registered.TryGetValue(deviceId, out var d) && d.Pin == pin);

        public Task UpdateLastUsedAsync(string deviceId)
        {
            Used.Add(deviceId);
            return Task.CompletedTask;
        }
    }

    private static async Task<(ExtensionGrantValidationContext, Devices, string UserId)> Validate(string deviceId, string pin)
    {
        var services = new ServiceCollection().AddLogging().AddHttpContextAccessor()
            .AddDbContext<IdentityDbContext<UserIdentity>>(o => o.UseInMemoryDatabase(Guid.NewGuid().ToString()));
        services.AddIdentity<UserIdentity, IdentityRole>().AddEntityFrameworkStores<IdentityDbContext<UserIdentity>>();
        // The scope is disposed when Validate returns, so all validator work must finish inside
        // it; only the context's results are read afterwards.
        using var scope = services.BuildServiceProvider().CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<UserIdentity>>();
        var ann = new UserIdentity { UserName = "ann", Status = "Active" };
        Assert.True((await users.CreateAsync(ann)).Succeeded);

        var devices = new Devices();
        // d1 is active and owned by ann, and off belongs to ann but is inactive. orphan is active
        // but points to a user ID that does not exist. All three share pin 1234.
        foreach (var (id, active, userId) in new[] { ("d1", true, ann.Id), ("off", false, ann.Id), ("orphan", true, "gone") })
            devices.Registered[id] = (new DeviceRegistration { UserID = userId, TenantCode = "T1", DeviceNumber = "7", IsActive = active }, "1234");
        var context = new ExtensionGrantValidationContext
        {
            Request = new ValidatedTokenRequest { Raw = new NameValueCollection { ["device_id"] = deviceId, ["pin"] = pin } }
        };
        var validator = new DevicePinGrantValidator(devices, users, scope.ServiceProvider.GetRequiredService<SignInManager<UserIdentity>>());
        Assert.Equal("device_pin", validator.GrantType);
        await validator.ValidateAsync(context);
        return (context, devices, ann.Id);
    }

    [Fact]
    public async Task AGoodRequestSignsInTheDevicesUserWithItsRegistration()
    {
        var (context, devices, userId) = await Validate("d1", "1234");

        Assert.False(context.Result.IsError);
        var subject = context.Result.Subject;
        // sub is ann's ID, amr names the grant and idp is local. The device's ID, tenant code and
        // number are copied into claims.
        Assert.Equal((userId, "device_pin", "local"), (subject.FindFirst("sub")?.Value, subject.FindFirst("amr")?.Value, subject.FindFirst("idp")?.Value));
        Assert.Equal(("d1", "T1", "7"), (subject.FindFirst("device_id")?.Value, subject.FindFirst("tenant_code")?.Value, subject.FindFirst("device_number")?.Value));
        Assert.Equal(["d1"], devices.Used);
    }

    /// <summary>
    /// Rows cover a missing device ID, an empty pin, an unknown device, an inactive device, a wrong
    /// pin and a device whose user is gone. Each must give the same invalid_grant with no subject.
    /// </summary>
    [Theory]
    [InlineData(null, "1234")]
    [InlineData("d1", "")]
    [InlineData("unknown", "1234")]
    [InlineData("off", "1234")]
    [InlineData("d1", "4321")]
    [InlineData("orphan", "1234")]
    public async Task EachRefusalIsTheSameInvalidGrant(string deviceId, string pin)
    {
        var (context, devices, _) = await Validate(deviceId, pin);

        Assert.Equal((true, "invalid_grant"), (context.Result.IsError, context.Result.Error));
        Assert.Null(context.Result.Subject);
        // No refusal may reach UpdateLastUsedAsync.
        Assert.Empty(devices.Used);
    }
}
