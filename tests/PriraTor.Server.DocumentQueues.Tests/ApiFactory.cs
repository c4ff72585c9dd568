using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace PriraTor.Server.DocumentQueues.Tests
{
    /// <summary>
    /// The real program, with its database and file folder in a temporary folder of its own.
    /// </summary>
    public class ApiFactory : WebApplicationFactory<Program>
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory().FullName;

        public string FilesPath => Path.Combine(Folder, "files");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:Queues", $"Data Source={Path.Combine(Folder, "queues.db")}");
            builder.UseSetting("FileStorePath", FilesPath);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }
}
