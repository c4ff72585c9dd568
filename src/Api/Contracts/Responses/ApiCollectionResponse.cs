using System.Collections.Generic;

namespace PriraTor.Server.Api.Contracts.Responses
{
    /// <summary>
    /// Wraps a list of results.
    /// </summary>
    public class ApiCollectionResponse<T>
    {
        public ApiCollectionResponse(IEnumerable<T> items)
        {
            Items = items;
        }

        public IEnumerable<T> Items { get; }
    }
}
