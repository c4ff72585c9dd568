using System;
using PriraTor.Server.DocumentQueues.Persistence.Configurations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace PriraTor.Server.DocumentQueues.Persistence
{
    /// <summary>
    /// The queues database: queues, their items, and the items' files and claims.
    /// </summary>
    public class QueuesDbContext : DbContext
    {
        public QueuesDbContext(DbContextOptions<QueuesDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new QueueConfiguration());
            modelBuilder.ApplyConfiguration(new QueueItemConfiguration());
            modelBuilder.ApplyConfiguration(new QueueItemFileConfiguration());
            modelBuilder.ApplyConfiguration(new QueueItemClaimConfiguration());
        }

        /// <summary>
        /// SQLite cannot order or compare DateTimeOffset values, so they are stored as numbers that
        /// keep their order.
        /// </summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Properties<DateTimeOffset>().HaveConversion<DateTimeOffsetToBinaryConverter>();
        }
    }
}
