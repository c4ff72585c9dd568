using System;
using System.Linq;
using PriraTor.Server.DocumentQueues.Domain.Entities;

namespace PriraTor.Server.DocumentQueues.Domain.Specifications
{
    /// <summary>
    /// Items holding a claim last modified before the cutoff, with claims loaded.
    /// </summary>
    public class QueueItemsWithClaimBeforeSpecification : BaseSpecification<QueueItem>
    {
        public QueueItemsWithClaimBeforeSpecification(DateTimeOffset cutoff) :
            base(item => item.Claims.Any(claim => claim.ModifiedTime < cutoff))
        {
            Includes.Add(item => item.Claims);
        }
    }
}
