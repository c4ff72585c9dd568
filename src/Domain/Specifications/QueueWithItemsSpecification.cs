/*
 * Loads one queue by Id together with its items and each item's files through the string include
 * path.
 */
using System;
using System.Collections.Generic;
using PriraTor.Server.DocumentQueues.Domain.Entities;

namespace PriraTor.Server.DocumentQueues.Domain.Specifications
{
    public class QueueWithItemsSpecification : BaseSpecification<Queue>
    {
        public QueueWithItemsSpecification(Guid id) : base(queue => queue.Id == id)
        {
            AddInclude("Items.Files");
        }
    }
}
