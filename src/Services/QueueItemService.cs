using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PriraTor.Server.Api.Contracts.Models;
using PriraTor.Server.Api.Contracts.Responses;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using PriraTor.Server.DocumentQueues.Domain.Repositories;
using PriraTor.Server.DocumentQueues.Domain.Specifications;
using PriraTor.Server.DocumentQueues.Logging;
using PriraTor.Server.DocumentQueues.Persistence;
using PriraTor.Server.DocumentQueues.Services.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace PriraTor.Server.DocumentQueues.Services
{
	public class QueueItemService
	{
	    private readonly QueuesDbContext _dbContext;
		private readonly IQueueItemRepository _itemRepository;
	    private readonly IQueueFileRepository _fileStore;

	    private readonly Logging.ILog _log = Logging.LogProvider.GetCurrentClassLogger();

		public QueueItemService(
		    QueuesDbContext db_context,
            IQueueItemRepository item_repository,
            IQueueFileRepository file_store
        )
		{
		    _dbContext = db_context;
			_itemRepository = item_repository;
		    _fileStore = file_store ?? throw new ArgumentNullException(nameof(file_store));
		}

		/// <summary>
		/// Add a queue item.
		/// Includes the posted data files.
		/// Does NOT store the security permissions on the model.
		/// </summary>
		public async Task<DocumentQueueItem> AddAsync(Guid queue_id, DocumentQueueItem item, IEnumerable<IFormFile> files)
		{
		    // The entity is built first so each file gets its store name before any data is
		    // written.
		    var entity = QueueItem.CreateNew(queue_id, item.Subject);

		    try
		    {
		        // An empty files sequence still saves an item that has no files.
		        foreach (var file in files)
		        {
		            _log.Trace("Creating file entry");
		            var queue_file = entity.AddFile(file.FileName, file.Length);

		            // Create a destination file and copy the data from the posted stream
		            //   to it.
		            using (var target_stream = _fileStore.CreateFile(queue_file.StoreFileName))
		            {
		                _log.Info("Copying IFormFile stream to store file");
		                await file.CopyToAsync(target_stream);
		            }
		        }

		        await _itemRepository.AddAsync(entity);
		        _dbContext.SaveChanges();

		        return MapQueueItem(entity);
		    }
		    catch
		    {
		        // Delete errors are swallowed so that the original exception is the one rethrown.
		        _log.Trace("Deleting orphaned files");
		        foreach (var queue_file in entity.Files)
		        {
		            try
		            {
		                _fileStore.DeleteFile(queue_file.StoreFileName);
		            }
		            catch
		            {
		                // ignored
		            }
		        }

		        // A bare throw keeps the original stack trace.
		        throw;
		    }
        }

		/// <summary>
		/// Fectches a queue item by ID.
		/// </summary>
		/// <param name="id">The ID.</param>
		public async Task<DocumentQueueItem> GetByIdAsync(Guid id)
		{
			var item = await _itemRepository.FindByIdAsync(id);
			if (item == null)
				throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.Item);

			return MapQueueItem(item);
		}

		/// <summary>
		/// Fetches the queue file record.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="file_id">The file id.</param>
		public async Task<DocumentQueueItemFile> GetFileAsync(Guid id, Guid file_id)
		{
			var item = await _itemRepository.FindByIdAsync(id);
			if (item == null)
				throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.Item);

			var file = item.GetFileById(file_id);
			if (file == null)
				throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.File);

			return MapQueueItemFile(file);
		}

		/// <summary>
		/// Fetches a queue file's contents.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="file_id">The file id.</param>
		public async Task<Stream> GetFileContentAsync(Guid id, Guid file_id)
		{
			var item = await _itemRepository.FindByIdAsync(id);
			if (item == null)
				throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.Item);

			var file = item.GetFileById(file_id);
			if (file == null)
				throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.File);

            return _fileStore.ReadFile(file.StoreFileName);
		}

		/// <summary>
		/// Claims the queue item that has a matching id.
		/// </summary>
		/// <param name="id">The id.</param>
		public async Task<DocumentQueueItemAndClaim> ClaimItemByIdAsync(Guid id)
		{
		    // Serializable isolation keeps the lookup and the claim in one transaction, so
		    // concurrent claims on the same item are serialized.
		    using (var transaction = await _dbContext.Database.BeginTransactionAsync(IsolationLevel.Serializable))
		    {
		        var item = await _itemRepository.FindByIdAsync(id);
		        if (item == null)
		            throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.Item);

		        item.Claim();
		        _dbContext.SaveChanges();
		        transaction.Commit();

		        return new DocumentQueueItemAndClaim
		        {
		            Item = MapQueueItem(item),
		            ClaimId = item.Claims.First().Id
                };
		    }
		}

		/// <summary>
		/// Claims the next item in the queue.
		/// Returns null if there are no results.
		/// </summary>
		/// <param name="queue_id">The queue id.</param>
		public async Task<DocumentQueueItemAndClaim> ClaimNextItemAsync(Guid queue_id)
		{
		    using (var transaction = await _dbContext.Database.BeginTransactionAsync(IsolationLevel.Serializable))
		    {
		        // The spec asks for at most one unclaimed item from this queue.
		        var spec = new QueueItemsWithoutClaimSpecification(queue_id, 1);
		        var item = (await _itemRepository.ListAsync(spec)).FirstOrDefault();
		        // When nothing is found, the transaction is disposed without a commit, so it rolls
		        // back.
		        if (item != null)
		        {
		            item.Claim();
		            _dbContext.SaveChanges();
		            transaction.Commit();

		            return new DocumentQueueItemAndClaim
		            {
		                Item = MapQueueItem(item),
                        ClaimId = item.Claims.First().Id
                    };
		        }
		    }

		    // Reached only when the queue has no unclaimed item; callers must handle null.
		    return null;
		}

		/// <summary>
		/// Releases the claim on a queue item.
		/// </summary>
		/// <param name="claim_id">The claim identifier.</param>
		public async Task ReleaseClaimAsync(Guid claim_id)
		{
			// Unlike the claim methods, this release runs without an explicit transaction.
			var item = await _itemRepository.FindByClaimIdAsync(claim_id);
			if (item == null)
				throw new ResourceNotFoundException(claim_id, ResourceNotFoundException.ResourceTypes.Claim);

			item.Release(claim_id);
			_dbContext.SaveChanges();
		}

		/// <summary>
		/// Releases the expired claims.
		/// </summary>
		/// <param name="expires_after">The expires after.</param>
		public async Task ReleaseExpiredClaimsAsync(TimeSpan expires_after)
		{
		    using (var transaction = await _dbContext.Database.BeginTransactionAsync(IsolationLevel.Serializable))
		    {
		        // The cutoff is now minus expires_after. For example, a 30-minute span at 10:00
		        // selects claims from before 9:30.
		        var spec = new QueueItemsWithClaimBeforeSpecification(DateTimeOffset.Now - expires_after);
		        var items = await _itemRepository.ListAsync(spec);
		        // A failure on one item is logged and skipped, so the remaining items are still
		        // released.
		        foreach (var item in items)
		            try
		            {
		                // Only the first claim of each item is released.
		                var claim = item.Claims.First();
		                var time_elapsed = DateTimeOffset.Now - claim.ModifiedTime;
		                _log.Info($"Releasing expired claim: Id='{claim.Id}' TimeElapsed='{time_elapsed}'");

		                item.Release(claim.Id);
		            }
		            catch (Exception ex)
		            {
		                _log.TraceException(ex.Message, ex);
		            }

		        _dbContext.SaveChanges();
		        transaction.Commit();
		    }
		}

		/// <summary>
		/// Lists items in the specified queue
		/// </summary>
		/// <param name="queue_id">The queue.</param>
		public async Task<ApiCollectionResponse<DocumentQueueItem>> ListAsync(Guid queue_id)
		{
			var all = await _itemRepository.ListByQueueIdAsync(queue_id);

			return new ApiCollectionResponse<DocumentQueueItem>(all.Select(MapQueueItem));
		}

		/// <summary>
		/// Deletes a queue item and its associated files.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="claim_id">The claim identifier.</param>
		public async Task DeleteAsync(Guid id, Guid claim_id)
		{
			var item = await _itemRepository.FindByIdAsync(id);
			if (item == null)
				throw new ResourceNotFoundException(id, ResourceNotFoundException.ResourceTypes.Item);

			// Deletion requires the caller to hold this claim on the item.
			if (!item.HasClaim(claim_id))
				throw new InvalidOperationException($"Claim could not be found. ClaimId={claim_id}");


			_itemRepository.Remove(item);
			_dbContext.SaveChanges();

			// If the file delete fails, not a big deal as they will just get left on the file system
			_log.Info("Deleting queue item's files");
			// The database row is already gone at this point, so a failure here is only logged and
			// the remaining files are still tried.
			foreach (var file in item.Files)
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
		}

		#region Mapping

		private static DocumentQueueItem MapQueueItem(QueueItem item)
		{
			// Files maps to null, not an empty list, when item.Files is null.
			return new DocumentQueueItem
			{
				Id = item.Id,
				QueueId = item.QueueId,
				CreatedTime = item.CreatedTime,
				ModifiedTime = item.ModifiedTime,
				Subject = item.Subject,
                Files = item.Files?.Select(MapQueueItemFile).ToList()
			};
		}

	    private static DocumentQueueItemFile MapQueueItemFile(QueueItemFile file)
	    {
	        return new DocumentQueueItemFile
	        {
	            Id = file.Id,
	            QueueItemId = file.QueueItemId,
	            CreatedTime = file.CreatedTime,
	            ModifiedTime = file.ModifiedTime,
	            Name = file.FileName,
	            Size = file.Size
	        };
	    }

        #endregion
    }
}
