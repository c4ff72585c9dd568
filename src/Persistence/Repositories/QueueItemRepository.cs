/*
 * Reads and tracks queue items in the shared QueuesDbContext; none of its methods saves, so the
 * caller must call SaveChanges on the same context. Every lookup except the specification query
 * goes through Items, which loads each item's files and claims with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using PriraTor.Server.DocumentQueues.Domain.Repositories;
using PriraTor.Server.DocumentQueues.Domain.Specifications;
using Microsoft.EntityFrameworkCore;

namespace PriraTor.Server.DocumentQueues.Persistence.Repositories
{
    /// <summary>
    /// Queue items in the queues database, looked up with their files and claims; changes are saved
    /// by the caller.
    /// </summary>
    public class QueueItemRepository : IQueueItemRepository
    {
        private readonly QueuesDbContext _dbContext;

        public QueueItemRepository(QueuesDbContext db_context)
        {
            _dbContext = db_context;
        }

        /// <summary>
        /// Built anew on each use; without these includes the files and claims would not be loaded
        /// by these queries.
        /// </summary>
        private IQueryable<QueueItem> Items => _dbContext.Set<QueueItem>().Include(item => item.Files).Include(item => item.Claims);

        public async Task AddAsync(QueueItem item)
        {
            await _dbContext.Set<QueueItem>().AddAsync(item);
        }

        public async Task<QueueItem> FindByIdAsync(Guid id)
        {
            return await Items.FirstOrDefaultAsync(item => item.Id == id);
        }

        public async Task<QueueItem> FindByClaimIdAsync(Guid claim_id)
        {
            // Finds the item that owns the claim, searching items of all queues.
            return await Items.FirstOrDefaultAsync(item => item.Claims.Any(claim => claim.Id == claim_id));
        }

        public async Task<IEnumerable<QueueItem>> ListByQueueIdAsync(Guid queue_id)
        {
            return await Items.Where(item => item.QueueId == queue_id).ToListAsync();
        }

        public async Task<IEnumerable<QueueItem>> ListAsync(ISpecification<QueueItem> spec)
        {
            // Starts from the bare set, so only the includes the specification lists are loaded.
            return await SpecificationEvaluator.GetQuery(_dbContext.Set<QueueItem>(), spec).ToListAsync();
        }

        public void Update(QueueItem item)
        {
            _dbContext.Set<QueueItem>().Update(item);
        }

        public void Remove(QueueItem item)
        {
            _dbContext.Set<QueueItem>().Remove(item);
        }
    }
}
