/*
 * Maps an Addressables resource location to a load path. Ids under the runtime path become bundle
 * URLs, and ids that name an existing local file pass through unchanged. Every other id becomes
 * one shared catalog URL, built from the app company, identifier, version and platform, with
 * ForceCatalogTag appended when it is set. A null location gives null.
 */
using System;
using System.IO;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace NORLAFEN.Addressables
{
    public static class CDN
    {
        public static readonly Uri DefaultBaseURI = new Uri("https://cdn.contentdelivery.example/");
        /// <summary>
        /// Normalized once when the type initializes so that it ends with a slash, which lets the
        /// URL builders append path segments directly.
        /// </summary>
        private static string _baseURI = FormatBaseURI(DefaultBaseURI);
        private static string _forceCatalogTag = null;

        /// <summary>
        /// Write-only. Null or empty turns the suffix off, and any other value is appended as-is to
        /// the catalog file name.
        /// </summary>
        public static string ForceCatalogTag { set => _forceCatalogTag = value; }

        public static string InternalIdTransformFunc(IResourceLocation loc)
        {
            string projectName = UnityEngine.Application.productName;
            string projectCompany = UnityEngine.Application.companyName;
            string projectIdentifier = UnityEngine.Application.identifier;
            string projectVersion = UnityEngine.Application.version;
            string resource;

            if (loc == null)
                return null;

            if (loc.InternalId.StartsWith(UnityEngine.AddressableAssets.Addressables.RuntimePath))
            {
                // Drops the runtime path and its separator, then turns backslashes into slashes:
                // the runtime path followed by \Android\a.bundle becomes Android/a.bundle.
                resource = loc.InternalId.Substring(UnityEngine.AddressableAssets.Addressables.RuntimePath.Length + 1).Replace('\\','/');
                return URLForBundle(projectName, projectIdentifier, projectVersion, resource);
            }
            else if (File.Exists(loc.InternalId))
            {
                return loc.InternalId;
            }
            else
            {
                // The location's id is not used here, so every id that is neither a runtime path
                // nor a local file resolves to the same catalog name.
                resource = "com.obdaza.marketing-core";
                if (!string.IsNullOrEmpty(_forceCatalogTag)) resource+=_forceCatalogTag;

                return URLForCatalog(projectCompany, projectIdentifier, projectVersion, resource);
            }
        }

        private static string URLForCatalog(string project, string identifier, string version, string resource)
        {
            UnityEngine.Debug.LogError($"{_baseURI}Catalog/{project}/{identifier}/{version}/1/{UnityEngine.Application.platform}/{resource}.json");
            return $"{_baseURI}Catalog/{project}/{identifier}/{version}/1/{UnityEngine.Application.platform}/{resource}.json";
        }

        private static string URLForBundle(string project, string identifier, string version, string resource)
        {
            // Unlike catalogs, the first segment is whatever the caller passes in, which here is
            // the product name.
            return $"{_baseURI}Bundle/{project}/{identifier}/{version}/1/{UnityEngine.Application.platform}/{resource}";
        }

        private static string FormatBaseURI(Uri uri)
        {
            var final = uri.ToString();
            // A URI string without a trailing slash gets one, and one that already ends in '/' is
            // returned unchanged.
            return (final.EndsWith('/')) ? final : (final + "/");
        }
    }
}
