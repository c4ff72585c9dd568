/*
 * Reads and tracks queues in the shared QueuesDbContext; adding, updating and removing only mark
 * changes, and the caller saves them.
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
    /// Queues in the queues database; changes are saved by the caller.
    /// </summary>
    public class QueueRepository : IQueueRepository
    {
        private readonly QueuesDbContext _dbContext;

        public QueueRepository(QueuesDbContext db_context)
        {
            _dbContext = db_context;
        }

        public async Task AddAsync(Queue queue)
        {
            await _dbContext.Set<Queue>().AddAsync(queue);
        }

        public async Task<Queue> FindByIdAsync(Guid id)
        {
            // Loads the queue row alone, without its items.
            return await _dbContext.Set<Queue>().FirstOrDefaultAsync(queue => queue.Id == id);
        }

        public async Task<Queue> FindOneAsync(ISpecification<Queue> spec)
        {
            // Returns the first match, or null when none; which match is first depends on the
            // ordering the specification gives, if any.
            return await SpecificationEvaluator.GetQuery(_dbContext.Set<Queue>(), spec).FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<Queue>> ListAllAsync()
        {
            // Loads every queue with no paging, so the result grows with the table.
            return await _dbContext.Set<Queue>().ToListAsync();
        }

        public void Update(Queue queue)
        {
            _dbContext.Set<Queue>().Update(queue);
        }

        public void Remove(Queue queue)
        {
            _dbContext.Set<Queue>().Remove(queue);
        }
    }
}
