/*
 * Builds the query step by step without running it; the caller decides when and how it executes.
 */
using System.Linq;
using PriraTor.Server.DocumentQueues.Domain.Specifications;
using Microsoft.EntityFrameworkCore;

namespace PriraTor.Server.DocumentQueues.Persistence.Repositories
{
    /// <summary>
    /// Turns a specification into a query: criteria, includes, ordering, then paging.
    /// </summary>
    internal static class SpecificationEvaluator
    {
        public static IQueryable<T> GetQuery<T>(IQueryable<T> query, ISpecification<T> spec) where T : class
        {
            if (spec.Criteria != null)
                query = query.Where(spec.Criteria);

            query = spec.Includes.Aggregate(query, (current, include) => current.Include(include));
            query = spec.IncludeStrings.Aggregate(query, (current, include) => current.Include(include));

            // OrderBy wins when both orderings are set; OrderByDescending is used only when
            // OrderBy is null.
            if (spec.OrderBy != null)
                query = query.OrderBy(spec.OrderBy);
            else if (spec.OrderByDescending != null)
                query = query.OrderByDescending(spec.OrderByDescending);

            // Paging comes after sorting so pages follow the order; with Skip 20 and Take 10 the
            // query returns the 21st to 30th rows.
            if (spec.IsPagingEnabled)
                query = query.Skip(spec.Skip).Take(spec.Take);

            return query;
        }
    }
}
