/*
 * Describes a file attached to a queue item and gives it a storage name built from its own new id
 * rather than from the given file name. QueueItem.AddFile creates these, while the original name
 * stays in FileName.
 */
using System;
using PriraTor.Server.DocumentQueues.Domain.Common;

namespace PriraTor.Server.DocumentQueues.Domain.Entities
{
    public class QueueItemFile : Entity
    {
        public Guid QueueItemId { get; private set; }

        public QueueItem QueueItem { get; private set; }

        public DateTimeOffset CreatedTime { get; private set; }

        public DateTimeOffset ModifiedTime { get; private set; }

        public string FileName { get; private set; }

        public string StoreFileName { get; private set; }

        public long Size { get; private set; }

        private QueueItemFile() { }

        public static QueueItemFile CreateNew(Guid queue_item_id, string file_name, long size)
        {
            var id = Guid.NewGuid();
            var now = DateTimeOffset.Now;
            // For "Report.pdf" the extension ".pdf" is appended to the new id and the whole is
            // uppercased, giving the id in uppercase hex followed by ".PDF". A name with no
            // extension gives just the uppercased id.
            var ext = System.IO.Path.GetExtension(file_name);

            return new QueueItemFile
            {
                Id = id,
                QueueItemId = queue_item_id,
                CreatedTime = now,
                ModifiedTime = now,
                FileName = file_name,
                StoreFileName = (id.ToString() + ext).ToUpperInvariant(),
                Size = size
            };
        }
    }
}
