// Does Unity's part: a game checks its catalog and build tag at start-up, then maps each resource location.
using System;
using System.Threading;
using NORLAFEN.Addressables;
using NORLAFEN.Core.Logging;
using NORLAFEN.Core.Storage;
using UnityEngine.ResourceManagement.ResourceLocations;

// Only the build id and content tag are required; any further arguments are treated as internal
// ids to map.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: example <buildId> <contentTag> [internalId ...]");
    return 1;
}

var log = new Log();
var ct = CancellationToken.None;
// The status check runs first and can store the tag, so the service read below sees it.
Console.WriteLine(await Catalogs.GetCatalogUpdateStatus(args[0], args[1], ct, log));
var service = new BuildContentVersionService(new BuildContentVersionReadWriter(await Storage.CreateStrategy(log, 98891, ct), log));
Console.WriteLine(await service.GetBuildContentTag(args[0], ct));
// With exactly two arguments this range is empty and nothing is mapped.
foreach (var internalId in args[2..])
{
    Console.WriteLine(CDN.InternalIdTransformFunc(new ResourceLocationBase(internalId)));
}
return 0;
