/*
 * Records the EF Core model as of the latest migration; the migrations tooling diffs the current
 * configurations against it to build the next migration. Each entity is named by its full type
 * name as a string, with its key property first and the rest in alphabetical order, each mapped to
 * a same-named column, followed by its key, indexes and table.
 */
using System;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using PriraTor.Server.DocumentQueues.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace PriraTor.Server.DocumentQueues.Persistence.Migrations
{
    [DbContext(typeof(QueuesDbContext))]
    partial class QueuesDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // ProductVersion records the EF Core version that generated the snapshot.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.4-servicing-10062");

            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.Queue", b =>
                {
                    // ValueGeneratedOnAdd is EF's convention for a Guid key; Queue's configuration
                    // only marks it required.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("Id");

                    b.Property<DateTimeOffset>("CreatedTime")
                        .HasColumnName("CreatedTime");

                    b.Property<DateTimeOffset>("ModifiedTime")
                        .HasColumnName("ModifiedTime");

                    // Name is the only Queue property with a length limit, 255, matching
                    // ValidateName.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnName("Name")
                        .HasColumnType("TEXT COLLATE NOCASE");

                    b.HasKey("Id");

                    // Unique plus NOCASE means two queue names must differ in more than letter
                    // case.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_Name");

                    b.ToTable("Queues");
                });

            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItem", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("Id");

                    b.Property<DateTimeOffset>("CreatedTime")
                        .HasColumnName("CreatedTime");

                    b.Property<DateTimeOffset>("ModifiedTime")
                        .HasColumnName("ModifiedTime");

                    b.Property<Guid>("QueueId")
                        .HasColumnName("QueueId");

                    // Subject has no IsRequired, so the column is nullable.
                    b.Property<string>("Subject")
                        .HasColumnName("Subject");

                    b.HasKey("Id");

                    // This plain index on QueueId comes from the foreign key convention, since
                    // QueueItemConfiguration declares no index itself.
                    b.HasIndex("QueueId");

                    b.ToTable("QueueItems");
                });

            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItemClaim", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("Id");

                    b.Property<DateTimeOffset>("CreatedTime")
                        .HasColumnName("CreatedTime");

                    b.Property<DateTimeOffset>("ModifiedTime")
                        .HasColumnName("ModifiedTime");

                    b.Property<Guid>("QueueItemId")
                        .HasColumnName("QueueItemId");

                    b.HasKey("Id");

                    // The unique index on QueueItemId limits each item to one claim; inserting a
                    // second claim for the same item fails at the database.
                    b.HasIndex("QueueItemId")
                        .IsUnique()
                        .HasName("IX_QueueItemId");

                    b.ToTable("QueueItemClaims");
                });

            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItemFile", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("Id");

                    b.Property<DateTimeOffset>("CreatedTime")
                        .HasColumnName("CreatedTime");

                    // FileName and StoreFileName are required NOCASE text with no length limit.
                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasColumnName("FileName")
                        .HasColumnType("TEXT COLLATE NOCASE");

                    b.Property<DateTimeOffset>("ModifiedTime")
                        .HasColumnName("ModifiedTime");

                    b.Property<Guid>("QueueItemId")
                        .HasColumnName("QueueItemId");

                    // Size is a 64-bit long, so sizes beyond 2 GB fit.
                    b.Property<long>("Size")
                        .HasColumnName("Size");

                    b.Property<string>("StoreFileName")
                        .IsRequired()
                        .HasColumnName("StoreFileName")
                        .HasColumnType("TEXT COLLATE NOCASE");

                    b.HasKey("Id");

                    // The unique composite index makes file names unique per item, not across the
                    // whole table.
                    b.HasIndex("QueueItemId", "FileName")
                        .IsUnique()
                        .HasName("IX_QueueItemId_FileName");

                    b.ToTable("QueueItemFiles");
                });

            // Relationships are declared in a separate block per dependent entity after all
            // entities are defined.
            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItem", b =>
                {
                    // Queue-to-items cascade: deleting a queue row deletes its item rows.
                    b.HasOne("PriraTor.Server.DocumentQueues.Domain.Entities.Queue", "Queue")
                        .WithMany("Items")
                        .HasForeignKey("QueueId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItemClaim", b =>
                {
                    // Claims cascade with their item, so an item row can be deleted without first
                    // removing its claim.
                    b.HasOne("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItem", "QueueItem")
                        .WithMany("Claims")
                        .HasForeignKey("QueueItemId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItemFile", b =>
                {
                    // File rows cascade with their item; together with the queue cascade, deleting
                    // a queue removes its items, claims and files.
                    b.HasOne("PriraTor.Server.DocumentQueues.Domain.Entities.QueueItem", "QueueItem")
                        .WithMany("Files")
                        .HasForeignKey("QueueItemId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
