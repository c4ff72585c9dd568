/*
 * Selects unclaimed items of one queue, least recently modified first, with their files and claims
 * loaded.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using PriraTor.Server.DocumentQueues.Domain.Entities;

namespace PriraTor.Server.DocumentQueues.Domain.Specifications
{
    public class QueueItemsWithoutClaimSpecification : BaseSpecification<QueueItem>
    {
        public QueueItemsWithoutClaimSpecification(Guid queue_id, int limit = 1) : 
            base(item => item.QueueId == queue_id && !item.Claims.Any())
        {
            Includes.Add(item => item.Files);
            Includes.Add(item => item.Claims);
            
            ApplyOrderBy(item => item.ModifiedTime);
            // Paging from offset 0 caps the result at limit items; the default of 1 yields just
            // the oldest unclaimed item.
            ApplyPaging(0, limit);
        }
    }
}
