/*
 * Base for entities that act as the root of an aggregate; it adds nothing to Entity.
 */
namespace PriraTor.Server.DocumentQueues.Domain.Common
{
    public abstract class AggregateRoot : Entity
    {
        protected AggregateRoot()
        {
        }
    }
}
