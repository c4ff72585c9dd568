using System;

namespace PriraTor.Server.DocumentQueues.Services.Exceptions
{
    /// <summary>
    /// Thrown when an item, file or claim with the given id does not exist.
    /// </summary>
    public class ResourceNotFoundException : Exception
    {
        public enum ResourceTypes
        {
            Item,
            File,
            Claim
        }

        public ResourceNotFoundException(Guid id, ResourceTypes resource_type)
            : base($"{resource_type} not found: Id='{id}'")
        {
        }
    }
}
