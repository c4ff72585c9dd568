/*
 * Queue aggregate holding a name and creation and modification times, with its items reachable
 * only inside the assembly. New queues come from CreateNew, which validates the name and assigns a
 * fresh Guid; Rename validates the same way and stamps the modified time.
 */
using PriraTor.Server.DocumentQueues.Domain.Common;
using System;
using System.Collections.Generic;

namespace PriraTor.Server.DocumentQueues.Domain.Entities
{
    public class Queue : AggregateRoot
    {
        public string Name { get; private set; }
        public DateTimeOffset CreatedTime { get; private set; }
        public DateTimeOffset ModifiedTime { get; private set; }

        internal ICollection<QueueItem> Items { get; private set; }

        /// <summary>
        /// Parameterless constructor for EF Core to materialize rows.
        /// </summary>
        private Queue() { }

        public Queue(Guid id, DateTimeOffset created_time, DateTimeOffset modified_time, string name) {

            Id = id;
            CreatedTime = created_time;
            ModifiedTime = modified_time;

            Name = name;
        }

        /// <summary>
        /// Validation runs first, so an invalid name throws and leaves Name and ModifiedTime
        /// unchanged.
        /// </summary>
        public void Rename(string name) 
        {
            ValidateName(name);
            Name = name;
            ModifiedTime = DateTimeOffset.Now;
        }

        #region Create New

        /// <summary>
        /// Both timestamps start equal to created_time.
        /// </summary>
        public static Queue CreateNew(string name, DateTimeOffset created_time) {
            
            ValidateName(name);

            return new Queue(Guid.NewGuid(), created_time, created_time, name);
        }

        #endregion 

        #region Validations

        private static void ValidateName(string name) {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be null or empty.");
            }

            // 255 matches the column's HasMaxLength in QueueConfiguration; a 256-character name
            // throws here, and an empty one throws at the check above.
            if (name.Length > 255)
            {
                throw new ArgumentException("Name must not exceed 255 characters in length.");
            }
        }

        #endregion 
    }
}
