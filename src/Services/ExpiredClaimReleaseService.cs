/*
 * Runs for the app's lifetime as a hosted service, waking on a timer and asking a fresh
 * QueueItemService to release claims past their age. Both times are read once, at construction,
 * from configuration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace PriraTor.Server.DocumentQueues.Services
{
    /// <summary>
    /// Every ClaimReleaseInterval, releases the claims older than ClaimExpiresAfter.
    /// </summary>
    public class ExpiredClaimReleaseService : BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly TimeSpan _expiresAfter;
        private readonly TimeSpan _interval;

        public ExpiredClaimReleaseService(IServiceScopeFactory scope_factory, IConfiguration configuration)
        {
            _scopeFactory = scope_factory;
            _expiresAfter = configuration.GetValue<TimeSpan>("ClaimExpiresAfter");
            _interval = configuration.GetValue<TimeSpan>("ClaimReleaseInterval");
        }

        /// <summary>
        /// The first release happens one interval after start, not at start. QueueItemService and
        /// its context are scoped, so each tick opens and disposes its own scope instead of holding
        /// one context across ticks.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stopping_token)
        {
            using (var timer = new PeriodicTimer(_interval))
            {
                while (await timer.WaitForNextTickAsync(stopping_token))
                {
                    using (var scope = _scopeFactory.CreateScope())
                    {
                        await scope.ServiceProvider.GetRequiredService<QueueItemService>().ReleaseExpiredClaimsAsync(_expiresAfter);
                    }
                }
            }
        }
    }
}
