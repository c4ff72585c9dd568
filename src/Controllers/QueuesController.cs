/*
 * Handles queues directly through the queue repository and the database context, with no service
 * in between. The repository only tracks changes, and each write here calls SaveChanges on the
 * context, so both must come from the same request scope for the save to include what the
 * repository tracked. Deletion removes the rows first and then the items' files from the file
 * store, one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using PriraTor.Server.DocumentQueues.Domain.Repositories;
using PriraTor.Server.DocumentQueues.Domain.Specifications;
using PriraTor.Server.DocumentQueues.Logging;
using PriraTor.Server.DocumentQueues.Persistence;

namespace PriraTor.Server.DocumentQueues.Controllers
{
    /// <summary>
    /// Creates, lists, renames and deletes queues.
    /// </summary>
    [ApiController]
    [Route("api/queues")]
    public class QueuesController : ControllerBase
    {
        private readonly QueuesDbContext _dbContext;
        private readonly IQueueRepository _queueRepository;
        private readonly IQueueFileRepository _fileStore;

        /// <summary>
        /// The logger is named after the class whose code runs this initializer, which is this
        /// controller.
        /// </summary>
        private readonly Logging.ILog _log = LogProvider.GetCurrentClassLogger();

        public QueuesController(QueuesDbContext db_context, IQueueRepository queue_repository, IQueueFileRepository file_store)
        {
            _dbContext = db_context;
            _queueRepository = queue_repository;
            _fileStore = file_store;
        }

        [HttpPost]
        public async Task<Queue> CreateAsync([FromForm] string name)
        {
            // Queue.CreateNew applies the name rule and throws ArgumentException for a bad name,
            // which the filter answers with 400.
            var queue = Queue.CreateNew(name, DateTimeOffset.Now);

            await _queueRepository.AddAsync(queue);
            // Nothing reaches the database before this call, so a duplicate name refused by the
            // database fails here as DbUpdateException and comes back as 409.
            _dbContext.SaveChanges();

            return queue;
        }

        [HttpGet]
        public async Task<IEnumerable<Queue>> ListAsync()
        {
            return await _queueRepository.ListAllAsync();
        }

        [HttpGet("{id}")]
        public async Task<ActionResult<Queue>> GetAsync(Guid id)
        {
            var queue = await _queueRepository.FindByIdAsync(id);
            if (queue == null)
                return NotFound();

            return queue;
        }

        [HttpPut("{id}")]
        public async Task<ActionResult<Queue>> RenameAsync(Guid id, [FromForm] string name)
        {
            var queue = await _queueRepository.FindByIdAsync(id);
            if (queue == null)
                return NotFound();

            queue.Rename(name);
            // Update marks every property as modified, so the whole row is written, not only the
            // name.
            _queueRepository.Update(queue);
            _dbContext.SaveChanges();

            return queue;
        }

        /// <summary>
        /// Deletes a queue with its items, then their stored files.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteAsync(Guid id)
        {
            // The loop below reads queue.Items and each item's Files, so this lookup has to bring
            // them along; FindByIdAsync loads the queue row alone.
            var queue = await _queueRepository.FindOneAsync(new QueueWithItemsSpecification(id));
            if (queue == null)
                return NotFound();

            _queueRepository.Remove(queue);
            _dbContext.SaveChanges();

            // The rows are already gone, so a failure here is only logged and the other files are
            // still tried.
            foreach (var file in queue.Items.SelectMany(item => item.Files))
            {
                try
                {
                    _fileStore.DeleteFile(file.StoreFileName);
                }
                catch (Exception ex)
                {
                    _log.ErrorException(ex.Message, ex);
                }
            }

            return NoContent();
        }
    }
}
