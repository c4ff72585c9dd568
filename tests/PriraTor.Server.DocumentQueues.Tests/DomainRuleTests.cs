/*
 * Checks domain rules on Queue and QueueItem directly, without the web host or the database.
 */
using System;
using PriraTor.Server.DocumentQueues.Domain.Entities;
using Xunit;

namespace PriraTor.Server.DocumentQueues.Tests
{
    public class DomainRuleTests
    {
        /// <summary>
        /// 255 characters is the longest accepted name; 256, empty and null are refused with
        /// ArgumentException, at creation and on rename alike.
        /// </summary>
        [Fact]
        public void QueueNameMustBeOneTo255Characters()
        {
            Assert.Throws<ArgumentException>(() => Queue.CreateNew("", DateTimeOffset.Now));
            Assert.Throws<ArgumentException>(() => Queue.CreateNew(new string('x', 256), DateTimeOffset.Now));

            var queue = Queue.CreateNew(new string('x', 255), DateTimeOffset.Now);
            Assert.Throws<ArgumentException>(() => queue.Rename(null));
            Assert.Throws<ArgumentException>(() => queue.Rename(new string('y', 256)));

            queue.Rename(new string('y', 255));
            Assert.Equal(new string('y', 255), queue.Name);
        }

        /// <summary>
        /// A failed release must not touch ModifiedTime, and a second Claim on a claimed item
        /// throws and adds no claim, leaving exactly one.
        /// </summary>
        [Fact]
        public void NewItemIsClaimedOnceAndReleaseOfUnknownClaimLeavesModifiedTime()
        {
            var item = QueueItem.CreateNew(Guid.NewGuid(), "subject");
            var modified_time = item.ModifiedTime;

            Assert.Throws<InvalidOperationException>(() => item.Release(Guid.NewGuid()));
            Assert.Equal(modified_time, item.ModifiedTime);

            item.Claim();
            Assert.Throws<InvalidOperationException>(() => item.Claim());
            Assert.Single(item.Claims);
        }

        /// <summary>
        /// For "Scan.pdf" the stored name is the id in upper case followed by ".PDF", while
        /// FileName keeps the name as given.
        /// </summary>
        [Fact]
        public void StoreFileNameIsTheFileIdAndExtensionUpperCased()
        {
            var item = QueueItem.CreateNew(Guid.NewGuid(), "subject");

            var file = item.AddFile("Scan.pdf", 10);

            Assert.Equal(file.Id.ToString().ToUpperInvariant() + ".PDF", file.StoreFileName);
            Assert.Equal("Scan.pdf", file.FileName);
            Assert.Same(file, item.GetFileById(file.Id));
        }
    }
}
