/*
 * Stores queue items and finds them by id, by claim id, by queue, or by a specification. Adding is
 * asynchronous, while Update and Remove are synchronous and return nothing.
 */
using PriraTor.Server.DocumentQueues.Domain.Entities;
using PriraTor.Server.DocumentQueues.Domain.Specifications;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriraTor.Server.DocumentQueues.Domain.Repositories
{
    public interface IQueueItemRepository
    {
        Task AddAsync(QueueItem item);

        Task<QueueItem> FindByIdAsync(Guid id);

        Task<QueueItem> FindByClaimIdAsync(Guid claim_id);

        Task<IEnumerable<QueueItem>> ListByQueueIdAsync(Guid queue_id);

        Task<IEnumerable<QueueItem>> ListAsync(ISpecification<QueueItem> spec);

        void Update(QueueItem item);

        void Remove(QueueItem item);
    }
}
