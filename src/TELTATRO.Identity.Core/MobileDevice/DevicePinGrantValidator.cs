/*
 * Implements an IdentityServer4 extension grant that exchanges a registered mobile device's id and
 * PIN for a token issued to the user who owns the device. ValidateAsync reads both values from the
 * raw token request and checks that the device exists and is active. It then validates the PIN and
 * loads the user by the device's stored user id. Only after all of these pass does it record the
 * device's use and set a success result carrying device claims. Any failed check sets an
 * invalid_grant result and returns at once, so no later step runs.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer4;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Identity;
using TELTATRO.Identity.Core.Identity;
using UserIdentity = TELTATRO.Identity.DataAccess.Model.UserIdentity;

namespace TELTATRO.Identity.Core.MobileDevice
{
    public class DevicePinGrantValidator : IExtensionGrantValidator
    {
        private readonly IDeviceRegistrationService _deviceService;
        private readonly UserManager<UserIdentity> _userManager;
        private readonly SignInManager<UserIdentity> _signInManager;

        public DevicePinGrantValidator(
            IDeviceRegistrationService deviceService,
            UserManager<UserIdentity> userManager,
            SignInManager<UserIdentity> signInManager)
        {
            _deviceService = deviceService;
            _userManager = userManager;
            _signInManager = signInManager;
        }

        /// <summary>
        /// A token request selects this validator by sending this value as its grant_type.
        /// </summary>
        public string GrantType => "device_pin";

        public async Task ValidateAsync(ExtensionGrantValidationContext context)
        {
            var deviceId = context.Request.Raw.Get("device_id");
            var pin = context.Request.Raw.Get("pin");

            // Missing and empty values are rejected alike, before the device service is called at
            // all.
            if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(pin))
            {
                context.Result = new GrantValidationResult(
                    TokenRequestErrors.InvalidGrant);
                return;
            }

            // Validate device registration
            var device = await _deviceService.GetDeviceRegistrationAsync(deviceId);
            if (device == null || !device.IsActive)
            {
                context.Result = new GrantValidationResult(
                    TokenRequestErrors.InvalidGrant);
                return;
            }

            // Validate PIN
            if (!await _deviceService.ValidatePinAsync(deviceId, pin))
            {
                context.Result = new GrantValidationResult(
                    TokenRequestErrors.InvalidGrant);
                return;
            }

            // Get the user
            var user = await _userManager.FindByIdAsync(device.UserID);
            // A device whose user cannot be found is rejected even though its PIN passed, and its
            // last-used time is left unchanged.
            if (user == null)
            {
                context.Result = new GrantValidationResult(
                    TokenRequestErrors.InvalidGrant);
                return;
            }

            // Update last used timestamp
            await _deviceService.UpdateLastUsedAsync(deviceId);

            // These claims go into the result alongside the user id as subject, with tenant and
            // device number copied from the registration record.
            var claims = new List<Claim>
            {
                new Claim("device_id", deviceId),
                new Claim("tenant_code", device.TenantCode),
                new Claim("device_number", device.DeviceNumber)
            };


            // Success
            context.Result = new GrantValidationResult(
                user.Id.ToString(),
                GrantType,
                claims,
                IdentityServerConstants.LocalIdentityProvider,
                null);
        }
    }
}
