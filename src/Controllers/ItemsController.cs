/*
 * Serves queue items over HTTP by handing each route straight to QueueItemService, which holds the
 * item rules; the controller adds no checks of its own. Exceptions pass through
 * ExceptionStatusFilter, which turns not-found into 404, argument errors into 400 and state or
 * unique-index conflicts into 409. Claims tie the routes together: a claim route returns a claim
 * id, and that id is needed later to release the claim or to delete the item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PriraTor.Server.Api.Contracts.Models;
using PriraTor.Server.Api.Contracts.Responses;
using PriraTor.Server.DocumentQueues.Services;

namespace PriraTor.Server.DocumentQueues.Controllers
{
    /// <summary>
    /// Adds, reads, claims, releases and deletes queue items through QueueItemService.
    /// </summary>
    [ApiController]
    [Route("api")]
    public class ItemsController : ControllerBase
    {
        private readonly QueueItemService _itemService;

        public ItemsController(QueueItemService item_service)
        {
            _itemService = item_service;
        }

        [HttpPost("queues/{queue_id}/items")]
        public async Task<DocumentQueueItem> AddAsync(Guid queue_id, [FromForm] string subject, [FromForm] List<IFormFile> files)
        {
            // The item passed on carries only the subject; the uploaded files go to the service
            // separately, as they arrived.
            return await _itemService.AddAsync(queue_id, new DocumentQueueItem { Subject = subject }, files);
        }

        [HttpGet("queues/{queue_id}/items")]
        public async Task<ApiCollectionResponse<DocumentQueueItem>> ListAsync(Guid queue_id)
        {
            return await _itemService.ListAsync(queue_id);
        }

        /// <summary>
        /// Claims the unclaimed item with the oldest ModifiedTime; no content when none is left.
        /// </summary>
        [HttpPost("queues/{queue_id}/items/claim")]
        public async Task<DocumentQueueItemAndClaim> ClaimNextAsync(Guid queue_id)
        {
            // ASP.NET Core writes a null result as 204 No Content, and that is how an empty queue
            // is reported.
            return await _itemService.ClaimNextItemAsync(queue_id);
        }

        [HttpGet("items/{id}")]
        public async Task<DocumentQueueItem> GetAsync(Guid id)
        {
            return await _itemService.GetByIdAsync(id);
        }

        [HttpGet("items/{id}/files/{file_id}")]
        public async Task<DocumentQueueItemFile> GetFileAsync(Guid id, Guid file_id)
        {
            return await _itemService.GetFileAsync(id, file_id);
        }

        [HttpGet("items/{id}/files/{file_id}/content")]
        public async Task<IActionResult> GetFileContentAsync(Guid id, Guid file_id)
        {
            // Sent as raw bytes whatever the file's kind; File wraps the stream in a result that
            // disposes it once the response is written.
            return File(await _itemService.GetFileContentAsync(id, file_id), "application/octet-stream");
        }

        [HttpPost("items/{id}/claim")]
        public async Task<DocumentQueueItemAndClaim> ClaimAsync(Guid id)
        {
            return await _itemService.ClaimItemByIdAsync(id);
        }

        [HttpDelete("claims/{claim_id}")]
        public async Task<IActionResult> ReleaseAsync(Guid claim_id)
        {
            await _itemService.ReleaseClaimAsync(claim_id);
            return NoContent();
        }

        [HttpDelete("items/{id}")]
        public async Task<IActionResult> DeleteAsync(Guid id, [FromQuery] Guid claim_id)
        {
            await _itemService.DeleteAsync(id, claim_id);
            return NoContent();
        }
    }
}
