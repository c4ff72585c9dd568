/*
 * Describes a repository query as a filter, related data to load by expression or by path string,
 * ascending or descending order, and optional paging through Skip and Take.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PriraTor.Server.DocumentQueues.Domain.Specifications
{
    public interface ISpecification<T>
    {
        Expression<Func<T, bool>> Criteria { get; }
        List<Expression<Func<T, object>>> Includes { get; }
        List<string> IncludeStrings { get; }

        Expression<Func<T, object>> OrderBy { get; }
        Expression<Func<T, object>> OrderByDescending { get; }

        int Take { get; }
        int Skip { get; }
        bool IsPagingEnabled { get; }
    }
}
