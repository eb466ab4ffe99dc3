/*
 * Storage.CreateStrategy hands callers a file-backed IStorage rooted at
 * persistentDataPath/componentId. FileStorage reads a whole file into memory or writes a byte
 * array. Both go through Run, which joins the caller's token with a timeout. Run turns any failure
 * into a StorageResult carrying errorMessage, except when the caller's own token was cancelled;
 * then the exception reaches the caller. Callers dispose the result to release its blob.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NORLAFEN.Core.Logging;

namespace NORLAFEN.Core.Storage
{
    public interface IStorage
    {
        Task<StorageResult> GetContent(string resourceName, bool exclusive, int timeout, bool deleteAfterRead, CancellationToken ct);
        Task<StorageResult> WriteContent(string resourceName, byte[] content, bool overwrite, int timeout, CancellationToken ct);
    }

    public class StorageResult : IDisposable
    {
        public bool success;
        /// <summary>
        /// Failure results keep Stream.Null, so Dispose and reads on them need no null check.
        /// </summary>
        public Stream blob = Stream.Null;
        public string errorMessage;

        public void Dispose() => blob.Dispose();
    }

    public static class Storage
    {
        // Files under persistentDataPath/<componentId>/, outside the build's cache that Catalogs.DeleteCache removes.
        public static Task<IStorage> CreateStrategy(Log log, int componentId, CancellationToken ct)
        {
            return Task.FromResult<IStorage>(new FileStorage(Path.Combine(UnityEngine.Application.persistentDataPath, componentId.ToString())));
        }
    }

    internal class FileStorage : IStorage
    {
        private readonly string _folder;

        public FileStorage(string folder)
        {
            _folder = folder;
        }

        public Task<StorageResult> GetContent(string resourceName, bool exclusive, int timeout, bool deleteAfterRead, CancellationToken ct)
        {
            return Run(timeout, ct, async token =>
            {
                var blob = new MemoryStream();
                // With exclusive set, FileShare.None makes other opens fail while this read runs.
                // With deleteAfterRead set, the file is removed once this stream closes at the end
                // of the using block.
                using (var file = new FileStream(Path.Combine(_folder, resourceName), FileMode.Open, FileAccess.Read,
                    exclusive ? FileShare.None : FileShare.Read, 4096, deleteAfterRead ? FileOptions.DeleteOnClose : FileOptions.None))
                {
                    await file.CopyToAsync(blob, token);
                }
                // Rewinds the copied stream so that the caller reads from the first byte, not from
                // the end where CopyToAsync left it.
                blob.Position = 0;
                return blob;
            });
        }

        public Task<StorageResult> WriteContent(string resourceName, byte[] content, bool overwrite, int timeout, CancellationToken ct)
        {
            return Run(timeout, ct, async token =>
            {
                // Creates the component folder on the first write and does nothing if it already
                // exists.
                Directory.CreateDirectory(_folder);
                // With overwrite false, CreateNew throws IOException for an existing file, and Run
                // reports that as an unsuccessful result.
                using (var file = new FileStream(Path.Combine(_folder, resourceName), overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    await file.WriteAsync(content, token);
                }
                return Stream.Null;
            });
        }

        private static async Task<StorageResult> Run(int timeout, CancellationToken ct, Func<CancellationToken, Task<Stream>> operation)
        {
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // The timeout is in milliseconds, and Timeout.Infinite (-1) never fires. When it
                // fires, it cancels only the linked token, not ct.
                timeoutSource.CancelAfter(timeout);
                // The filter turns timeouts and I/O errors into a failure result. When ct itself
                // was cancelled, the exception propagates instead, so caller cancellation is never
                // reported as a storage error.
                try
                {
                    return new StorageResult { success = true, blob = await operation(timeoutSource.Token) };
                }
                catch (Exception e) when (!ct.IsCancellationRequested)
                {
                    return new StorageResult { errorMessage = e.Message };
                }
            }
        }
    }
}
