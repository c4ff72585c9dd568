using PriraTor.Server.DocumentQueues.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace PriraTor.Server.DocumentQueues.Persistence.Configurations
{
    /// <summary>
    /// Maps claims; the unique QueueItemId index is what makes a claim exclusive.
    /// </summary>
    internal class QueueItemClaimConfiguration : IEntityTypeConfiguration<QueueItemClaim>
    {
        public void Configure(EntityTypeBuilder<QueueItemClaim> builder)
        {
            builder.ToTable("QueueItemClaims");

            builder.HasKey(e => e.Id);

            // Making this index non-unique would allow several claims per item and break the
            // processed-once rule.
            builder.HasIndex(e => e.QueueItemId).IsUnique().HasName("IX_QueueItemId");

            // The Id is set in code and a claim is added to an item already tracked, so EF must
            // insert it, not take it for an existing row to update.
            builder.Property(e => e.Id).HasColumnName("Id").IsRequired().ValueGeneratedNever();
            builder.Property(e => e.QueueItemId).HasColumnName("QueueItemId").IsRequired();
            builder.Property(e => e.CreatedTime).HasColumnName("CreatedTime").IsRequired();
            builder.Property(e => e.ModifiedTime).HasColumnName("ModifiedTime").IsRequired();
        }

    }
}
