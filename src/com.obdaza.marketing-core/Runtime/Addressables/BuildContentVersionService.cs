/*
 * Keeps the build-id-to-tag mappings in memory and loads them through
 * BuildContentVersionReadWriter on the first call to either public method. GetBuildContentTag
 * returns the stored tag, or creates a GUID tag and saves it. AddBuildContentTag saves the whole
 * dictionary only when the id is new.
 */
using System;
using System.Collections.Generic;
using System.Compat;
using System.Threading;
using System.Threading.Tasks;

namespace NORLAFEN.Addressables
{
    public class BuildContentVersionService
    {
        private BuildContentVersionReadWriter _buildContentVersionReadWriter;
        private Dictionary<string,string> _buildContentVersionData;
        /// <summary>
        /// Set only after a read completes. It stays false if the read throws or is cancelled, so
        /// the next call tries again.
        /// </summary>
        private bool _initialized;

        public BuildContentVersionService(BuildContentVersionReadWriter buildContentVersionReadWriter)
        {
            _buildContentVersionReadWriter = buildContentVersionReadWriter;
        }

        private async Task Initialize(CancellationToken ctx)
        {
            ctx.ThrowIfCancellationRequested();
            _buildContentVersionData = await _buildContentVersionReadWriter
                .ReadBuildContentVersionData(ctx)
                .ConfigureAwaitForMainThread();
            _initialized = true;
        }

        public async Task<string> GetBuildContentTag(string buildId, CancellationToken ctx)
        {
            if (!_initialized)
            {
                await Initialize(ctx).ConfigureAwaitForMainThread();
            }
            
            if (_buildContentVersionData.TryGetValue(buildId, out string tag))
                return tag;
            // An unknown id gets a new GUID string, saved before it is returned, so later calls
            // for the same id return the same value.
            var contentVersion = Guid.NewGuid().ToString();
            await AddBuildContentTag(buildId, contentVersion, ctx);
            return contentVersion;
        }
        
        public async Task AddBuildContentTag(string buildId, string tag, CancellationToken ctx)
        {
            if (!_initialized)
            {
                await Initialize(ctx).ConfigureAwaitForMainThread();
            }
            
            // TryAdd returns false for an id already present and leaves its tag as it is, so a
            // repeated id writes nothing.
            if (_buildContentVersionData.TryAdd(buildId,tag))
                await _buildContentVersionReadWriter.WriteBuildContentVersionData(_buildContentVersionData, ctx).ConfigureAwaitForMainThread();
        }
    }
}
