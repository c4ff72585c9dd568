/*
 * Base for query specifications: a subclass passes its filter to the constructor and, also in its
 * constructor, adds eager-load paths, an ordering and paging through the protected methods, which
 * only record values in the public properties for a query builder to read.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;


namespace PriraTor.Server.DocumentQueues.Domain.Specifications
{
    public abstract class BaseSpecification<T> : ISpecification<T>
    {
        public List<Expression<Func<T, object>>> Includes { get; } = new List<Expression<Func<T, object>>>();
        /// <summary>
        /// String paths name navigations by dot-separated names, such as "Items.Files" in
        /// QueueWithItemsSpecification.
        /// </summary>
        public List<string> IncludeStrings { get; } = new List<string>();

        protected BaseSpecification(Expression<Func<T, bool>> criteria)
        {
            Criteria = criteria;
        }
        public Expression<Func<T, bool>> Criteria { get; }

        public Expression<Func<T, object>> OrderBy { get; private set; }
        public Expression<Func<T, object>> OrderByDescending { get; private set; }
        /// <summary>
        /// Skip and Take stay 0 until ApplyPaging runs; IsPagingEnabled tells consumers whether to
        /// use them at all.
        /// </summary>
        public int Take { get; private set; }
        public int Skip { get; private set; }
        public bool IsPagingEnabled { get; private set; } = false;

        protected virtual void AddInclude(Expression<Func<T, object>> include_expression)
        {
            Includes.Add(include_expression);
        }

        protected virtual void AddInclude(string include_string)
        {
            IncludeStrings.Add(include_string);
        }

        protected virtual void ApplyPaging(int skip, int take)
        {
            Skip = skip;
            Take = take;
            IsPagingEnabled = true;
        }

        /// <summary>
        /// Each call replaces the earlier expression; ascending and descending orderings are kept
        /// in separate properties.
        /// </summary>
        protected virtual void ApplyOrderBy(Expression<Func<T, object>> order_by_expression)
        {
            OrderBy = order_by_expression;
        }

        protected virtual void ApplyOrderByDescending(Expression<Func<T, object>> order_by_descending_expression)
        {
            OrderByDescending = order_by_descending_expression;
        }
    }
}
