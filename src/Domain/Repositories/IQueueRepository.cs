/*
 * Stores queues and finds them by id or by a specification that yields a single queue, or lists
 * all of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using PriraTor.Server.DocumentQueues.Domain.Specifications;

namespace PriraTor.Server.DocumentQueues.Domain.Repositories
{
    public interface IQueueRepository
    {
        Task AddAsync(Queue queue);

        Task<Queue> FindByIdAsync(Guid id);

        Task<Queue> FindOneAsync(ISpecification<Queue> spec);

        Task<IEnumerable<Queue>> ListAllAsync();

        void Update(Queue queue);

        void Remove(Queue queue);
    }
}
