using System;

namespace PriraTor.Server.Api.Contracts.Models
{
    /// <summary>
    /// The record of one uploaded file: the name the user gave and its size in bytes.
    /// </summary>
    public class DocumentQueueItemFile
    {
        public Guid Id { get; set; }
        public Guid QueueItemId { get; set; }
        public DateTimeOffset CreatedTime { get; set; }
        public DateTimeOffset ModifiedTime { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
    }
}
