/*
 * Maps QueueItemFile to the QueueItemFiles table, keeping each file name unique within its item
 * and storing a size and a separate store file name.
 */
using PriraTor.Server.DocumentQueues.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace PriraTor.Server.DocumentQueues.Persistence.Configurations
{
    internal class QueueItemFileConfiguration : IEntityTypeConfiguration<QueueItemFile>
    {
        public void Configure(EntityTypeBuilder<QueueItemFile> builder)
        {
            builder.ToTable("QueueItemFiles");

            builder.HasKey(e => e.Id);

            // Because FileName uses NOCASE collation, this composite index rejects "a.pdf" and
            // "A.PDF" on the same item but allows the same name on different items.
            builder.HasIndex(e => new { e.QueueItemId, e.FileName }).IsUnique().HasName("IX_QueueItemId_FileName");

            builder.Property(e => e.Id).HasColumnName("Id").IsRequired();
            builder.Property(e => e.QueueItemId).HasColumnName("QueueItemId").IsRequired();
            builder.Property(e => e.CreatedTime).HasColumnName("CreatedTime").IsRequired();
            builder.Property(e => e.ModifiedTime).HasColumnName("ModifiedTime").IsRequired();
            builder.Property(e => e.FileName).HasColumnName("FileName").HasColumnType("TEXT COLLATE NOCASE").IsRequired();
            builder.Property(e => e.StoreFileName).HasColumnName("StoreFileName").HasColumnType("TEXT COLLATE NOCASE").IsRequired();
            // Size is typed long in the model snapshot.
            builder.Property(e => e.Size).HasColumnName("Size").IsRequired();
        }
    }
}
