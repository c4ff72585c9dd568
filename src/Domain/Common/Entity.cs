using System;

namespace PriraTor.Server.DocumentQueues.Domain.Common
{
    /// <summary>
    /// Base of every entity: an identity that subclasses set when they create or load one.
    /// </summary>
    public abstract class Entity
    {
        public Guid Id { get; protected set; }
    }
}
