using System.Runtime.InteropServices;
using NORLAFEN.Core.Logging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace NORLAFEN.Addressables
{
    public static class Catalogs
    {
        public enum CatalogUpdateStatus
        {
            None,
            ExpiredData,
            ContentTag,
            NewBuild,
            LocalBuild
        }

        /// <summary>
        /// Perform early validation on the catalog to figure out
        /// if there is something that needs to be downloaded
        /// </summary>
        /// <param name="buildId">The project Id for the unique content</param>
        /// <param name="contentTag">The tag that identifies different build types (main download, steam download, AI data, etc)</param>
        /// <param name="ctx">Cancellation token for async tasks</param>
        /// <param name="log">Log for debugging</param>
        /// <returns>An enum representing the update status perform by the operation</returns>
        public static async Task<CatalogUpdateStatus> GetCatalogUpdateStatus(string buildId, string contentTag, CancellationToken ctx, [Optional] Log log)
        {
            // This componentId must match the one in UpdateStoredContentTag so both read and write
            // the same stored tag map.
            var storageStrategy = await Core.Storage.Storage.CreateStrategy(log, componentId:98891,ct:ctx);
            var tagDict = await new BuildContentVersionReadWriter(storageStrategy, log).ReadBuildContentVersionData(ctx);
            // A missing buildId leaves storedTag null, so a first run counts as a tag change
            // unless contentTag is null too.
            tagDict.TryGetValue(buildId, out var storedTag);
            if (storedTag!=contentTag)
            {
                // The new tag is saved before the cache is deleted. This method only ever returns
                // ContentTag or None.
                await UpdateStoredContentTag(log,buildId,contentTag,ctx);
                DeleteCache(log);
                return CatalogUpdateStatus.ContentTag;
            }

            return CatalogUpdateStatus.None;
        }

        public static async Task UpdateStoredContentTag(Log log, string buildId, string contentTag, CancellationToken ctx)
        {
            var storageStrategy = await Core.Storage.Storage.CreateStrategy(log, componentId:98891,ct:ctx);
            var readWriter = new BuildContentVersionReadWriter(storageStrategy, log);
            var tagDict = await readWriter.ReadBuildContentVersionData(ctx);
            // The indexer overwrites any existing tag for buildId, unlike TryAdd in
            // BuildContentVersionService.
            tagDict[buildId] = contentTag;
            await readWriter.WriteBuildContentVersionData(tagDict, ctx);
        }
        
        public static void DeleteCache([Optional] Log log)
        {
            UnityEngine.Debug.Log($"DELETE: {UnityEngine.Application.persistentDataPath}");
            // Only this build's GUID folder under persistentDataPath is deleted, with all its
            // contents. Other builds' folders are left alone.
            if (Directory.Exists($"{UnityEngine.Application.persistentDataPath}/{UnityEngine.Device.Application.buildGUID}/"))
            {
                Directory.Delete($"{UnityEngine.Application.persistentDataPath}/{UnityEngine.Device.Application.buildGUID}/", true);
            }
        }
    }
}
