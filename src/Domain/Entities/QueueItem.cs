using PriraTor.Server.DocumentQueues.Domain.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.Server.DocumentQueues.Domain.Entities
{
    /// <summary>
    /// Aggregate root for one queued document: a subject plus its files and claims, changed only
    /// through the methods below.
    /// </summary>
    public class QueueItem : AggregateRoot
    {
        public Guid QueueId { get; private set; }

        public Queue Queue { get; private set; }

        public DateTimeOffset CreatedTime { get; private set; }

        public DateTimeOffset ModifiedTime { get; private set; }

        public string Subject { get; private set; }

        public ICollection<QueueItemFile> Files { get; private set; }

        public ICollection<QueueItemClaim> Claims { get; private set; }

        private QueueItem()
        {

        }

        /// <summary>
        /// At most one claim can exist at a time, so a second Claim throws until the first is
        /// released. An item read from the store must have its Claims loaded before this is called.
        /// </summary>
        public void Claim()
        {
            if (Claims.Any())
                throw new InvalidOperationException("Already claimed.");

            Claims.Add(QueueItemClaim.CreateNew(Id));
        }
        public bool HasClaim(Guid claim_id)
        {
            // A null Claims collection counts as no matching claim rather than throwing.
            return Claims?.Any(c => c.Id == claim_id) == true;
        }

        /// <summary>
        /// Throws if the id matches no current claim, and in that case ModifiedTime stays
        /// unchanged.
        /// </summary>
        public void Release(Guid claim_id)
        {
            var claim = Claims?.FirstOrDefault(c => c.Id == claim_id);

            if (claim == null)
                throw new InvalidOperationException("Could not find claim.");

            ModifiedTime = DateTimeOffset.Now;

            this.Claims.Remove(claim);
        }

        /// <summary>
        /// The file entry is recorded here; the caller writes its contents under the returned
        /// StoreFileName.
        /// </summary>
        public QueueItemFile AddFile(string file_name, long size)
        {
            var file = QueueItemFile.CreateNew(Id, file_name, size);

            this.Files.Add(file);

            return file;
        }

        public QueueItemFile GetFileById(Guid id)
        {
            // Returns null when no file has this id.
            return Files.FirstOrDefault(file => file.Id == id);
        }

        /// <summary>
        /// Created and modified times start equal, and Files and Claims start empty.
        /// </summary>
        public static QueueItem CreateNew(Guid queue_id, string subject)
        {
            var now = DateTimeOffset.Now;

            return new QueueItem
            {
                Id = Guid.NewGuid(),
                QueueId = queue_id,
                CreatedTime = now,
                ModifiedTime = now,
                Subject = subject,
                Files = new List<QueueItemFile>(),
                Claims = new List<QueueItemClaim>()
            };
        }

    }

}
