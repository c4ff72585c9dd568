/*
 * Maps Queue to the Queues table with a unique name index and a cascading one-to-many link to its
 * items.
 */
using System.Collections.Generic;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace PriraTor.Server.DocumentQueues.Persistence.Configurations
{
    internal class QueueConfiguration : IEntityTypeConfiguration<Queue>
    {
        public void Configure(EntityTypeBuilder<Queue> builder)
        {
            builder.ToTable("Queues");

            builder.HasKey(e => e.Id);

            builder.HasIndex(e => e.Name).IsUnique().HasName("IX_Name");

            builder.Property(e => e.Id).HasColumnName("Id").IsRequired();
            builder.Property(e => e.CreatedTime).HasColumnName("CreatedTime").IsRequired();
            builder.Property(e => e.ModifiedTime).HasColumnName("ModifiedTime").IsRequired();
            // TEXT COLLATE NOCASE is a SQLite column type, so the unique IX_Name index compares
            // case-insensitively: "Inbox" and "inbox" clash.
            builder.Property(e => e.Name).HasColumnName("Name").HasColumnType("TEXT COLLATE NOCASE").HasMaxLength(255).IsRequired();

            // Deleting a queue deletes its items, and through QueueItemConfiguration their files
            // and claims.
            builder.HasMany(q => q.Items)
                .WithOne(d => d.Queue)
                .HasForeignKey(d => d.QueueId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
