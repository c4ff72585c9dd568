using System.IO;
using PriraTor.Server.DocumentQueues.Domain.Repositories;

namespace PriraTor.Server.DocumentQueues.Persistence.Repositories
{
    /// <summary>
    /// Stores the uploaded files in one folder, each under its StoreFileName.
    /// </summary>
    public class QueueFileRepository : IQueueFileRepository
    {
        private readonly string _rootPath;

        /// <summary>
        /// Creates the folder when it is missing.
        /// </summary>
        public QueueFileRepository(string root_path)
        {
            _rootPath = Directory.CreateDirectory(root_path).FullName;
        }

        public Stream CreateFile(string file_name)
        {
            return File.Create(Path.Combine(_rootPath, file_name));
        }

        public Stream ReadFile(string file_name)
        {
            return File.OpenRead(Path.Combine(_rootPath, file_name));
        }

        public void DeleteFile(string file_name)
        {
            File.Delete(Path.Combine(_rootPath, file_name));
        }
    }
}
