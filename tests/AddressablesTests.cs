/*
 * Each test gets its own temporary folder, set as the Unity stub's persistentDataPath. Stored tag
 * files and build cache folders therefore start empty and are deleted afterward. The tests cover
 * catalog update status, the tag service and its read-writer on component 98891, CDN location
 * mapping, and JSON round-tripping. Parallel runs are disabled because all of these read static
 * stub state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NORLAFEN.Addressables;
using NORLAFEN.Core.Logging;
using NORLAFEN.Core.Storage;
using UnityEngine.ResourceManagement.ResourceLocations;
using Xunit;

// The Unity stand-in is static: tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AddressablesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so every test gets a fresh directory, which Dispose
    /// removes.
    /// </summary>
    private readonly string _dataPath = Directory.CreateTempSubdirectory().FullName;
    private readonly CancellationToken _ct = CancellationToken.None;

    public AddressablesTests()
    {
        UnityEngine.Application.persistentDataPath = _dataPath;
    }

    public void Dispose() => Directory.Delete(_dataPath, true);

    private async Task<BuildContentVersionReadWriter> ReadWriter()
    {
        return new BuildContentVersionReadWriter(await Storage.CreateStrategy(new Log(), 98891, _ct), new Log());
    }

    [Fact]
    public async Task ChangedContentTagIsStoredAndClearsTheCache()
    {
        // The cache folder is named by the stub's buildGUID. A new tag must delete it, and
        // repeating the same build and tag must then report None.
        var cache = Directory.CreateDirectory(Path.Combine(_dataPath, UnityEngine.Device.Application.buildGUID));

        Assert.Equal(Catalogs.CatalogUpdateStatus.ContentTag, await Catalogs.GetCatalogUpdateStatus("b1", "tagA", _ct));
        Assert.False(Directory.Exists(cache.FullName));
        Assert.Equal(Catalogs.CatalogUpdateStatus.None, await Catalogs.GetCatalogUpdateStatus("b1", "tagA", _ct));
    }

    [Fact]
    public async Task ServiceKeepsTheStoredTagAndStoresNewOnes()
    {
        await Catalogs.UpdateStoredContentTag(new Log(), "b1", "tagA", _ct);
        var service = new BuildContentVersionService(await ReadWriter());
        Assert.Equal("tagA", await service.GetBuildContentTag("b1", _ct));

        // "b2" has no stored tag, so the service makes one. The later AddBuildContentTag with
        // "other" must not replace it, as a fresh service still reads back made.
        var made = await service.GetBuildContentTag("b2", _ct);
        await service.AddBuildContentTag("b2", "other", _ct);
        Assert.Equal(made, await new BuildContentVersionService(await ReadWriter()).GetBuildContentTag("b2", _ct));
    }

    [Fact]
    public async Task ReadWriterReadsBackWhatItWrote()
    {
        var tags = new Dictionary<string, string> { { "b1", "tagA" }, { "b2", "tagB" } };
        await (await ReadWriter()).WriteBuildContentVersionData(tags, _ct);
        Assert.Equal(tags, await (await ReadWriter()).ReadBuildContentVersionData(_ct));
    }

    [Fact]
    public async Task MissingTagFileLogsAnErrorAndReadsAsEmpty()
    {
        var error = new StringWriter();
        // The stub's Debug.LogError writes to Console.Error, so redirecting it captures the logged
        // read error.
        Console.SetError(error);
        Assert.Empty(await (await ReadWriter()).ReadBuildContentVersionData(_ct));
        Assert.Contains("Unable to read ContentVersion file", error.ToString());
    }

    [Fact]
    public void LocationsMapToBundleFileOrCatalog()
    {
        var runtimePath = UnityEngine.AddressableAssets.Addressables.RuntimePath;
        // A backslash path under RuntimePath becomes a Bundle URL. The path is built from the
        // stub's productName, identifier, version, "1" and platform, followed by the rest of the
        // path with forward slashes.
        Assert.EndsWith("/Bundle/marketing-core/com.obdaza.marketing-core/1.0/1/LinuxPlayer/Linux64/a.bundle",
            CDN.InternalIdTransformFunc(new ResourceLocationBase($"{runtimePath}\\Linux64\\a.bundle")));
        var file = Path.Combine(_dataPath, "local.json");
        File.WriteAllText(file, "{}");
        // An internal id that is an existing local file is returned unchanged.
        Assert.Equal(file, CDN.InternalIdTransformFunc(new ResourceLocationBase(file)));
        Assert.EndsWith("/Catalog/obdaza/com.obdaza.marketing-core/1.0/1/LinuxPlayer/com.obdaza.marketing-core.json",
            CDN.InternalIdTransformFunc(new ResourceLocationBase("Catalog")));
        // ForceCatalogTag is inserted before ".json". It is static, so it is reset to null to keep
        // it from leaking into other tests.
        CDN.ForceCatalogTag = "-beta";
        Assert.EndsWith("/com.obdaza.marketing-core-beta.json", CDN.InternalIdTransformFunc(new ResourceLocationBase("Catalog")));
        CDN.ForceCatalogTag = null;
        Assert.Null(CDN.InternalIdTransformFunc(null));
    }

    private static T RoundTrip<T>(T value)
    {
        // Serialize returns the stream it wrote to. Copying its bytes into a new MemoryStream
        // gives Deserialize a stream that starts at position 0.
        var json = (MemoryStream)AddressablesJson.Serialize(value, new MemoryStream());
        return AddressablesJson.Deserialize<T>(new MemoryStream(json.ToArray()));
    }

    [Fact]
    public void JsonRoundTripsEachResolvedTypeAndRefusesOthers()
    {
        var tags = new Dictionary<string, string> { { "b1", "tagA" } };
        Assert.Equal(tags, RoundTrip(tags));
        Assert.Equal("tagA", RoundTrip("tagA"));
        Assert.Equal(new[] { "a", "b" }, RoundTrip(new[] { "a", "b" }));
        Assert.Equal(Tuple.Create("b1", "tagA"), RoundTrip(Tuple.Create("b1", "tagA")));
        var guid = Tuple.Create("b1", Guid.NewGuid());
        Assert.Equal(guid, RoundTrip(guid));
        // int has no registered formatter, so the resolver lookup throws.
        Assert.Throws<InvalidOperationException>(() => AddressablesJson.Serialize(42, new MemoryStream()));
    }
}
