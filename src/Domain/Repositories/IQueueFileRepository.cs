/*
 * Creates, reads and deletes stored files by name, each handled as a stream.
 */
namespace PriraTor.Server.DocumentQueues.Domain.Repositories
{
    public interface IQueueFileRepository
    {
        System.IO.Stream CreateFile(string file_name);
        System.IO.Stream ReadFile(string file_name);

        void DeleteFile(string file_name);
    }
}
