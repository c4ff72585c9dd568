/*
 * Drives the back end end to end through HttpClient against the real program from ApiFactory. The
 * factory is a class fixture, so every test here shares one host, one database and one file
 * folder; tests therefore make their own queues with fresh names, look for their own rows instead
 * of counting all rows, and measure stored files as a change from a count taken just before. Most
 * helpers assert the status before reading the body, so a wrong status fails as that status and
 * not as a JSON error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using PriraTor.Server.Api.Contracts.Models;
using PriraTor.Server.Api.Contracts.Responses;
using Xunit;

namespace PriraTor.Server.DocumentQueues.Tests
{
    /// <summary>
    /// Each job of the back end, called over HTTP as a client calls it.
    /// </summary>
    public class JobTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _factory;
        private readonly HttpClient _client;

        /// <summary>
        /// xUnit builds a new instance for each test but hands it the same factory, so each client
        /// talks to the shared host.
        /// </summary>
        public JobTests(ApiFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
        }

        /// <summary>
        /// Checks 200 first, then parses the body as loose JSON, which the queue tests read by
        /// camel-cased property names.
        /// </summary>
        private static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// A fresh Guid is the default name so that queues made by different tests never clash on
        /// the same name.
        /// </summary>
        private async Task<Guid> CreateQueueAsync(string name = null)
        {
            var queue = await JsonAsync(await PostNameAsync("api/queues", name ?? Guid.NewGuid().ToString()));
            return queue.GetProperty("id").GetGuid();
        }

        /// <summary>
        /// Sent as a URL-encoded form because the queue routes bind name with FromForm.
        /// </summary>
        private Task<HttpResponseMessage> PostNameAsync(string url, string name)
        {
            return _client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = name }));
        }

        /// <summary>
        /// Each file goes in a part named "files", which binds to the controller's file list; its
        /// content is "content of " plus the file name, so a.txt is 16 bytes long.
        /// </summary>
        private Task<HttpResponseMessage> PostItemAsync(Guid queue_id, string subject, params string[] file_names)
        {
            var form = new MultipartFormDataContent { { new StringContent(subject), "subject" } };
            foreach (var file_name in file_names)
                form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("content of " + file_name)), "files", file_name);

            return _client.PostAsync($"api/queues/{queue_id}/items", form);
        }

        private async Task<DocumentQueueItem> AddItemAsync(Guid queue_id, string subject, params string[] file_names)
        {
            var response = await PostItemAsync(queue_id, subject, file_names);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadFromJsonAsync<DocumentQueueItem>();
        }

        /// <summary>
        /// Claim routes take no body, so null content is posted.
        /// </summary>
        private async Task<DocumentQueueItemAndClaim> ClaimAsync(string url)
        {
            var response = await _client.PostAsync(url, null);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadFromJsonAsync<DocumentQueueItemAndClaim>();
        }

        [Fact]
        public async Task CreateQueue()
        {
            var queue = await JsonAsync(await PostNameAsync("api/queues", "Inbox"));

            Assert.Equal("Inbox", queue.GetProperty("name").GetString());
            Assert.NotEqual(Guid.Empty, queue.GetProperty("id").GetGuid());
            // A new queue's created and modified times are expected to be equal.
            Assert.Equal(queue.GetProperty("createdTime").GetDateTimeOffset(), queue.GetProperty("modifiedTime").GetDateTimeOffset());
        }

        [Fact]
        public async Task ListQueues()
        {
            var id = await CreateQueueAsync();

            var queues = await JsonAsync(await _client.GetAsync("api/queues"));

            // Contains rather than a count, since other tests add queues to the same database.
            Assert.Contains(queues.EnumerateArray(), queue => queue.GetProperty("id").GetGuid() == id);
        }

        [Fact]
        public async Task GetQueue()
        {
            var id = await CreateQueueAsync("Outbox");

            var queue = await JsonAsync(await _client.GetAsync($"api/queues/{id}"));

            Assert.Equal("Outbox", queue.GetProperty("name").GetString());
            // A new random id matches no queue, so 404 is expected.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/queues/{Guid.NewGuid()}")).StatusCode);
        }

        [Fact]
        public async Task RenameQueue()
        {
            var id = await CreateQueueAsync();

            var response = await _client.PutAsync($"api/queues/{id}", new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = "Renamed" }));

            Assert.Equal("Renamed", (await JsonAsync(response)).GetProperty("name").GetString());
            // Read back with a separate GET so the rename is shown to have been saved, not only
            // returned.
            Assert.Equal("Renamed", (await JsonAsync(await _client.GetAsync($"api/queues/{id}"))).GetProperty("name").GetString());
        }

        [Fact]
        public async Task DeleteQueueWithItsItemsAndFiles()
        {
            var id = await CreateQueueAsync();
            var item = await AddItemAsync(id, "doomed", "a.txt");
            // Counted after the item is added, so the delete below must take the count down by
            // exactly its one file.
            var stored_files = Directory.GetFiles(_factory.FilesPath).Length;

            Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"api/queues/{id}")).StatusCode);

            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/queues/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/items/{item.Id}")).StatusCode);
            Assert.Equal(stored_files - 1, Directory.GetFiles(_factory.FilesPath).Length);
        }

        [Fact]
        public async Task QueueErrors()
        {
            await CreateQueueAsync("Unique");

            Assert.Equal(HttpStatusCode.BadRequest, (await PostNameAsync("api/queues", "")).StatusCode);
            // "UNIQUE" differs from the existing "Unique" only in case and is still expected to
            // conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await PostNameAsync("api/queues", "UNIQUE")).StatusCode);
        }

        [Fact]
        public async Task AddItem()
        {
            var queue_id = await CreateQueueAsync();

            var item = await AddItemAsync(queue_id, "Invoice", "a.txt", "b.pdf");

            Assert.Equal(queue_id, item.QueueId);
            Assert.Equal("Invoice", item.Subject);
            // Sorted before comparing because the order of the returned files is not relied on.
            Assert.Equal(new[] { "a.txt", "b.pdf" }, item.Files.Select(file => file.Name).OrderBy(name => name));
            // Size is the byte count of what PostItemAsync sent: "content of a.txt" is 16 bytes.
            Assert.Equal("content of a.txt".Length, item.Files.Single(file => file.Name == "a.txt").Size);
        }

        [Fact]
        public async Task AddItemWithTwoFilesOfOneNameIsRefusedAndLeavesNoFile()
        {
            var queue_id = await CreateQueueAsync();
            var stored_files = Directory.GetFiles(_factory.FilesPath).Length;

            // a.txt and A.TXT differ only in case.
            var response = await PostItemAsync(queue_id, "twice", "a.txt", "A.TXT");

            Assert.Equal(HttpStatusCode.Conflict, response.StatusCode);
            // An unchanged count shows that no file from the refused upload stayed on disk.
            Assert.Equal(stored_files, Directory.GetFiles(_factory.FilesPath).Length);
        }

        [Fact]
        public async Task ListItems()
        {
            var queue_id = await CreateQueueAsync();
            var item = await AddItemAsync(queue_id, "listed");

            var list = await _client.GetFromJsonAsync<ApiCollectionResponse<DocumentQueueItem>>($"api/queues/{queue_id}/items");

            // The queue is new, so exactly one item is expected in it.
            Assert.Equal(item.Id, Assert.Single(list.Items).Id);
        }

        [Fact]
        public async Task GetItem()
        {
            var item = await AddItemAsync(await CreateQueueAsync(), "fetched", "a.txt");

            var fetched = await _client.GetFromJsonAsync<DocumentQueueItem>($"api/items/{item.Id}");

            Assert.Equal("fetched", fetched.Subject);
            Assert.Equal("a.txt", Assert.Single(fetched.Files).Name);
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/items/{Guid.NewGuid()}")).StatusCode);
        }

        [Fact]
        public async Task GetFileRecord()
        {
            var item = await AddItemAsync(await CreateQueueAsync(), "with file", "a.txt");
            var file_id = item.Files.Single().Id;

            var file = await _client.GetFromJsonAsync<DocumentQueueItemFile>($"api/items/{item.Id}/files/{file_id}");

            Assert.Equal("a.txt", file.Name);
            // A random file id under a real item gives 404 too.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/items/{item.Id}/files/{Guid.NewGuid()}")).StatusCode);
        }

        [Fact]
        public async Task DownloadFile()
        {
            var item = await AddItemAsync(await CreateQueueAsync(), "with files", "a.txt", "b.bin");
            var file = item.Files.Single(f => f.Name == "b.bin");

            var content = await _client.GetByteArrayAsync($"api/items/{item.Id}/files/{file.Id}/content");

            // The downloaded bytes must be exactly what was uploaded for b.bin, not those of
            // a.txt.
            Assert.Equal(Encoding.UTF8.GetBytes("content of b.bin"), content);
        }

        [Fact]
        public async Task ClaimItemOnce()
        {
            var item = await AddItemAsync(await CreateQueueAsync(), "claimed");

            var claim = await ClaimAsync($"api/items/{item.Id}/claim");

            Assert.Equal(item.Id, claim.Item.Id);
            Assert.NotEqual(Guid.Empty, claim.ClaimId);
            // While the first claim holds, a second claim on the same item is a conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await _client.PostAsync($"api/items/{item.Id}/claim", null)).StatusCode);
        }

        [Fact]
        public async Task ClaimNextTakesTheOldestUnclaimedItem()
        {
            var queue_id = await CreateQueueAsync();
            var first = await AddItemAsync(queue_id, "first");
            var second = await AddItemAsync(queue_id, "second");

            // Items are taken oldest first, so the two claims return first and then second.
            Assert.Equal(first.Id, (await ClaimAsync($"api/queues/{queue_id}/items/claim")).Item.Id);
            Assert.Equal(second.Id, (await ClaimAsync($"api/queues/{queue_id}/items/claim")).Item.Id);
            // With both items claimed none is left, and the empty result comes back as 204.
            Assert.Equal(HttpStatusCode.NoContent, (await _client.PostAsync($"api/queues/{queue_id}/items/claim", null)).StatusCode);
        }

        [Fact]
        public async Task ReleaseClaim()
        {
            var item = await AddItemAsync(await CreateQueueAsync(), "released");
            var claim = await ClaimAsync($"api/items/{item.Id}/claim");

            Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"api/claims/{claim.ClaimId}")).StatusCode);

            // The claim is gone once released, so releasing it again is not found.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync($"api/claims/{claim.ClaimId}")).StatusCode);
            // ClaimAsync asserts 200, so this shows the released item can be claimed again.
            await ClaimAsync($"api/items/{item.Id}/claim");
        }

        [Fact]
        public async Task DeleteItemWithItsClaim()
        {
            var item = await AddItemAsync(await CreateQueueAsync(), "deleted", "a.txt");
            var claim = await ClaimAsync($"api/items/{item.Id}/claim");
            var stored_files = Directory.GetFiles(_factory.FilesPath).Length;

            // A claim id that is not the item's own is refused with 409, and the item stays, as
            // the next call shows.
            Assert.Equal(HttpStatusCode.Conflict, (await _client.DeleteAsync($"api/items/{item.Id}?claim_id={Guid.NewGuid()}")).StatusCode);
            Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"api/items/{item.Id}?claim_id={claim.ClaimId}")).StatusCode);

            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/items/{item.Id}")).StatusCode);
            // The item's one stored file is removed with it.
            Assert.Equal(stored_files - 1, Directory.GetFiles(_factory.FilesPath).Length);
        }

        [Fact]
        public async Task ExpiredClaimsAreReleasedInTheBackground()
        {
            // Its own factory, with its own temporary folder, so these claim settings do not reach
            // the shared host of the other tests.
            using var factory = new ApiFactory();
            // Claims expire at once and the releaser ticks every 200 milliseconds, so the claim
            // below is released at the first tick after it is made.
            using var releasing = factory.WithWebHostBuilder(builder => builder
                .UseSetting("ClaimExpiresAfter", "00:00:00")
                .UseSetting("ClaimReleaseInterval", "00:00:00.200"));
            var client = releasing.CreateClient();
            var queue_id = (await JsonAsync(await client.PostAsync("api/queues", new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = "q" })))).GetProperty("id").GetGuid();
            // An item with a subject and no files.
            var form = new MultipartFormDataContent { { new StringContent("expiring"), "subject" } };
            var item_id = (await JsonAsync(await client.PostAsync($"api/queues/{queue_id}/items", form))).GetProperty("id").GetGuid();
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"api/items/{item_id}/claim", null)).StatusCode);

            // Polls every 100 milliseconds for up to ten seconds; claim-next answers 204 until the
            // releaser has freed the item, then claims it.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            HttpResponseMessage response;
            do
            {
                await Task.Delay(100);
                response = await client.PostAsync($"api/queues/{queue_id}/items/claim", null);
            } while (response.StatusCode == HttpStatusCode.NoContent && DateTime.UtcNow < deadline);

            // If the deadline passed first, the last response is still 204 and JsonAsync fails on
            // its status.
            Assert.Equal(item_id, (await JsonAsync(response)).GetProperty("item").GetProperty("id").GetGuid());
        }
    }
}
