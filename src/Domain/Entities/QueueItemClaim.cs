/*
 * Records one claim on a queue item, stamped with a new id and the current time for both created
 * and modified. QueueItem.Claim creates one with the item's own id, and only when the item holds
 * no claim.
 */
using System;
using PriraTor.Server.DocumentQueues.Domain.Common;

namespace PriraTor.Server.DocumentQueues.Domain.Entities
{
    public class QueueItemClaim : Entity
    {
        public Guid QueueItemId { get; private set; }

        public QueueItem QueueItem { get; private set; }

        public DateTimeOffset CreatedTime { get; private set; }

        public DateTimeOffset ModifiedTime { get; private set; }

        public static QueueItemClaim CreateNew(Guid queue_item_id)
        {
            var now = DateTimeOffset.Now;

            return new QueueItemClaim
            {
                Id = Guid.NewGuid(),
                QueueItemId = queue_item_id,
                CreatedTime = now,
                ModifiedTime = now
            };
        }
    }
}
