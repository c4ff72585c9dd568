using System;
using System.Collections.Generic;

namespace PriraTor.Server.Api.Contracts.Models
{
    /// <summary>
    /// A queue item as the API shows it: its subject and the records of its files.
    /// </summary>
    public class DocumentQueueItem
    {
        public Guid Id { get; set; }
        public Guid QueueId { get; set; }
        public DateTimeOffset CreatedTime { get; set; }
        public DateTimeOffset ModifiedTime { get; set; }
        public string Subject { get; set; }
        public List<DocumentQueueItemFile> Files { get; set; }
    }
}
