/*
 * Registers the identity UI's services for dependency injection. AddB3IdentityUIComponents adds
 * validators, the email sender, captcha settings, the saga publisher factory and a confirmation
 * email sender, and it calls AddB3IdentityAPIDataAccess. That method registers three typed HTTP
 * clients for the identity API, each with the admin access token handler; the two user clients
 * also get retry and circuit-breaker policies. All registrations use TryAdd, so a service the host
 * registered earlier wins over these defaults.
 */
using TELTATRO.Common.Logging;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.Identity.UI.Core.Auth;
using TELTATRO.Identity.UI.Core.Commands;
using TELTATRO.Identity.UI.Core.Configuration;
using TELTATRO.Identity.UI.Core.Queries;
using TELTATRO.Identity.UI.Core.Services;
using TELTATRO.Identity.UI.Core.Validators;
using TELTATRO.Identity.DataAccess.Auth;
using TELTATRO.Identity.DataAccess.Commands;
using TELTATRO.Identity.DataAccess.Queries;
using IUserQueries = TELTATRO.Identity.DataAccess.Queries.IUserQueries;
using TELTATRO.IdentityClient.Configuration;
using TELTATRO.Messaging.Core.ServiceBus;
using TELTATRO.Messaging.Core.Workflow;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Polly;

namespace TELTATRO.Identity.UI.Core.Extensions
{
    public static class ServicesExtensions
    {
        public static void AddB3IdentityAPIDataAccess(this IServiceCollection services,
            IAuthConfiguration authConfiguration)
        {
            // TryAddSingleton keeps any IAuthConfiguration registered first, but the clients below
            // read the captured authConfiguration argument, not the registered instance.
            services.TryAddSingleton(authConfiguration);
            services.TryAddSingleton<IIdentityAdminApiAccessTokenProvider, IdentityAdminApiAccessTokenProvider>();
            // Transient, because IHttpClientFactory needs a fresh handler instance for every
            // handler pipeline it builds.
            services.TryAddTransient<IdentityAdminApiAccessTokenPropagationDelegatingHandler>();

            // Role queries get the token handler but no retry or circuit-breaker policy, unlike
            // the two user clients below.
            services
                .AddHttpClient<IRoleQueries, RoleQueries>((sp, c) =>
                {
                    // The trailing slash matters: resolving a relative path against a base ending
                    // in api/v1 drops v1, while api/v1/ appends to it.
                    c.BaseAddress = new Uri(authConfiguration.IdentityApiUrl.EnsureLastSlash());
                    c.MaxResponseContentBufferSize = Int32.MaxValue;
                })
                .AddHttpMessageHandler<IdentityAdminApiAccessTokenPropagationDelegatingHandler>();

            services
                .AddHttpClient<IUserQueries, UserQueries>((sp, c) =>
                {
                    c.BaseAddress = new Uri(authConfiguration.IdentityApiUrl.EnsureLastSlash());
                    c.MaxResponseContentBufferSize = Int32.MaxValue;
                })
                .AddHttpMessageHandler<IdentityAdminApiAccessTokenPropagationDelegatingHandler>()
                .AddResilientServiceCommunication();

            services
                .AddHttpClient<IUserCommands, UserCommands>((sp, c) =>
                {
                    c.BaseAddress = new Uri(authConfiguration.IdentityApiUrl.EnsureLastSlash());
                    c.MaxResponseContentBufferSize = Int32.MaxValue;
                })
                .AddHttpMessageHandler<IdentityAdminApiAccessTokenPropagationDelegatingHandler>()
                .AddResilientServiceCommunication();
        }

        /// <summary>
        /// Add Identity UI and API services
        /// </summary>
        /// <param name="services"></param>
        /// <param name="authConfiguration"></param>
        /// <param name="sagaPublisherFactory">
        /// Service Bus publisher factory
        /// You must determine the proper instance regarding 
        /// Publisher Mode (Simple/Topic) and TransportMode (Azure Service Bus/File System)
        /// Example: New ServiceBusPublisherFactory(annotatedBusService, SagaName, Mode, azureServiceBusNamespaceFullName)},
        /// or 
        /// New FileSagaPublisherFactory(outboxFolder, SAGA_QUEUE_NAME)})
        /// </param>
        /// <param name="identityUIConfiguration"></param>
        /// <param name="eventLogger"></param>
        public static void AddB3IdentityUIComponents(this IServiceCollection services,
            IAuthConfiguration authConfiguration,
            IServiceBusPublisherFactory<Saga> sagaPublisherFactory,
            IIdentityUIConfiguration identityUIConfiguration,
            IEventLogger eventLogger)
        {
            services.TryAddSingleton<IEmailValidator, BasicEmailValidator>();
            services.TryAddSingleton<ISmtpMailboxEmailValidator, SmtpMailboxEmailValidator>();
            services.TryAddSingleton<ICaptchaValidator, CaptchaValidator>();
            services.TryAddSingleton<IEmailSender, EmailSender>();

            //Identity API
            services.AddB3IdentityAPIDataAccess(authConfiguration);

            //Captcha
            services
                .TryAddSingleton(new GoogleCaptchaConfiguration()
                {
                    CaptchaSecretKey = identityUIConfiguration.GoogleCaptchaSecretKey,
                    CaptchaSiteKey = identityUIConfiguration.GoogleCaptchaSiteKey,
                    CaptchaVerifyUrl = identityUIConfiguration.GoogleCaptchaVerifyUrl
                });

            //Notifications
            //Service Bus Publisher Factory 
            services.TryAddSingleton(sagaPublisherFactory);

            // A non-null override from identityUIConfiguration wins; otherwise a
            // DefaultConfirmationEmailSender is built on the same publisher factory. The instance
            // is chosen before TryAdd runs, so it is discarded if IConfirmationEmailSender is
            // already registered.
            services.TryAddSingleton<IConfirmationEmailSender>(
                identityUIConfiguration.ConfirmationEmailSender ??
                new DefaultConfirmationEmailSender(sagaPublisherFactory));
        }

        /// <summary>
        /// Adds two Polly policies for transient HTTP errors (5xx, 408, HttpRequestException). The
        /// retry is added first, so it is the outer policy; it waits 1, 5 and 10 seconds, which
        /// allows four attempts in all. The inner breaker opens after 3 handled failures in a row
        /// and stays open for 30 seconds. Example: a call that keeps failing trips the breaker on
        /// its third attempt, so the fourth attempt 10 seconds later gets a BrokenCircuitException,
        /// which the retry does not handle.
        /// </summary>
        private static IHttpClientBuilder AddResilientServiceCommunication(
            this IHttpClientBuilder httpClientBuilder) =>
            httpClientBuilder.AddTransientHttpErrorPolicy(builder => builder.WaitAndRetryAsync(new[]
                {
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(5),
                    TimeSpan.FromSeconds(10)
                }))
                .AddTransientHttpErrorPolicy(builder =>
                    builder.CircuitBreakerAsync(3, TimeSpan.FromSeconds(30)));
    }
}
