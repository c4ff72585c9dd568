/*
 * Maps QueueItem to the QueueItems table, with both its files and its claims as cascading
 * one-to-many children keyed by QueueItemId.
 */
using PriraTor.Server.DocumentQueues.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace PriraTor.Server.DocumentQueues.Persistence.Configurations
{
    internal class QueueItemConfiguration : IEntityTypeConfiguration<QueueItem>
    {
        public void Configure(EntityTypeBuilder<QueueItem> builder)
        {
            builder.ToTable("QueueItems");

            builder.HasKey(e => e.Id);

            builder.Property(e => e.Id).HasColumnName("Id").IsRequired();
            builder.Property(e => e.QueueId).HasColumnName("QueueId").IsRequired();
            builder.Property(e => e.CreatedTime).HasColumnName("CreatedTime").IsRequired();
            builder.Property(e => e.ModifiedTime).HasColumnName("ModifiedTime").IsRequired();
            // Subject is the only mapped property not marked required, so it may be null.
            builder.Property(e => e.Subject).HasColumnName("Subject");

            builder.HasMany(q => q.Files)
                .WithOne(d => d.QueueItem)
                .HasForeignKey(d => d.QueueItemId)
                .OnDelete(DeleteBehavior.Cascade);

            // The many side here pairs with the unique IX_QueueItemId index on claims, which
            // allows at most one claim row per item.
            builder.HasMany(q => q.Claims)
                .WithOne(d => d.QueueItem)
                .HasForeignKey(d => d.QueueItemId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
