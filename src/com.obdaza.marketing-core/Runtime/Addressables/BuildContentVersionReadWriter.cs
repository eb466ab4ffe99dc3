/*
 * Loads and saves a dictionary that maps build ids to content tags, stored as the resource
 * buildContentVersion.json and serialized through AddressablesJson. Both operations run inside
 * Task.Run and release the storage result once they finish.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NORLAFEN.Core.Logging;
using NORLAFEN.Core.Storage;

namespace NORLAFEN.Addressables
{
    public partial class BuildContentVersionReadWriter
    {
        private readonly IStorage _storage;
        private readonly Log _logger;

        public BuildContentVersionReadWriter(IStorage storage, Log logger)
        {
            _storage = storage;
            _logger = logger;
        }

        public Task<Dictionary<string,string>> ReadBuildContentVersionData(CancellationToken ct)
        {
            // Task.Run moves the storage wait and the JSON parse off the caller's thread, and the
            // returned task completes with the parsed dictionary.
            return Task.Run(async () =>
            {
                using (var contentVerFile = await _storage.GetContent("buildContentVersion.json", false, 5000, false, ct))
                {
                    if (contentVerFile.success)
                    {
                        _logger.Debug("Content Version file read successfully.");
                        return AddressablesJson.Deserialize<Dictionary<string,string>>(contentVerFile.blob);
                    }
                    else
                    {
                        _logger.Error($"Unable to read ContentVersion file due to {contentVerFile.errorMessage}");
                        // A failed read gives an empty dictionary instead of throwing, so callers
                        // see no stored tags.
                        return new Dictionary<string, string>();
                    }
                }
                
            });
        }

        public Task WriteBuildContentVersionData(Dictionary<string,string> buildContentVersionData, CancellationToken ct)
        {
            return Task.Run(async () =>
            {
                // The dictionary is serialized into a new MemoryStream and copied out with
                // ToArray, which returns every written byte whatever the stream position.
                var info = await _storage.WriteContent(
                    resourceName:"buildContentVersion.json",
                    content:((MemoryStream)AddressablesJson.Serialize(buildContentVersionData, new MemoryStream())).ToArray(),
                    true,
                    1000,
                    ct);
                if (info.success)
                {                    
                    _logger.Debug("Build Content Version successfully updated");
                }
                // The blob is disposed whether or not the write succeeded, and only a successful
                // write is logged.
                info.blob.Dispose();
            },ct);
        }
    }
}
