/*
 * Loads textures for the texture cache from a local copy when one exists, and from the network
 * otherwise, saving each download under the persistent data path. LoadItem registers this source
 * as a caller of the item, flags it as loading and starts a coroutine. The coroutine ends by
 * clearing the loading flag and unloading the item for this same caller, so the hold taken at the
 * start is released whether the load worked or failed. UnloadItem destroys the loaded texture.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace TurboEngine
{
    public class TexturesSource : MonoBehaviour,ICacheSource<Texture2D>
    {
        /// <summary>
        /// While true, UnloadItem destroys the texture object whenever it is called with a loaded
        /// item.
        /// </summary>
        protected bool alwaysUnloadAllLoadedObjects = true;
        protected bool useStreamingAssets = false;

        /// <summary>
        /// When false, items are only marked ready, and no Texture2D is built or kept.
        /// </summary>
        public bool createItemOnLoad = true;

        public void LoadItem(CacheItem<Texture2D> item)
        {
            item.loading = true;

            item.AddCaller( this );

            if( useStreamingAssets )
            {
                // Item URLs are treated as paths under the streaming assets folder.
                string newURL = Path.Combine( Application.streamingAssetsPath, item.url );
                StartCoroutine(LoadItemFromWeb(item, newURL));
            }
            else
            {
                StartCoroutine(LoadItemFromWeb(item));
            }
        }

        public void UnloadItem(CacheItem<Texture2D> item)
        {
            if (alwaysUnloadAllLoadedObjects && item.item != null)
            {
                UnityEngine.Object.DestroyImmediate(item.item);
            }
        }

        IEnumerator LoadItemFromWeb( CacheItem<Texture2D> item, string overrideURL = "" )
        {
            string url = item.url;

            if( !string.IsNullOrEmpty( overrideURL ))
                url = overrideURL;

            // Waits one frame at a time until Unity's cache system reports ready.
            while( !Caching.ready )
                yield return null;


            bool isSavedLocally = false;
            string packedPath = null;
            // Only URLs whose first four characters are 'http', in any letter case, are checked
            // for a local copy.
            if( url.Substring( 0, 4 ).ToLower() == "http" )
            {
                string pathSubDirectory = DrariFen.SolarBundles.GetLocalPathFromURL(url);

                string streamingAssetsPath = DrariFen.SolarBundles.GetPath(pathSubDirectory, DrariFen.SolarBundles.Source.StreamingAssets);
                string persistentPath = DrariFen.SolarBundles.GetPath(pathSubDirectory, DrariFen.SolarBundles.Source.PersistentData);

                // Streaming assets take priority over persistent data. BetterStreamingAssets finds
                // files packed inside the build, where File.Exists sees nothing, and such files
                // are then read through packedPath.
                if ((BetterStreamingAssets.FileExists(pathSubDirectory)) || (System.IO.File.Exists(streamingAssetsPath)))
                {
                    isSavedLocally = true;
                    url = streamingAssetsPath;
                    if (!System.IO.File.Exists(streamingAssetsPath))
                        packedPath = pathSubDirectory;
                }
                else if (System.IO.File.Exists(persistentPath))
                {
                    isSavedLocally = true;
                    url = persistentPath;
                }
            }

            if( isSavedLocally )
            {
                if( createItemOnLoad )
                {
                    byte[] binaryData = packedPath != null ? BetterStreamingAssets.ReadAllBytes(packedPath) : System.IO.File.ReadAllBytes(url);
                    // Starts at 2×2 because LoadImage resizes it to the decoded image.
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(binaryData);
                    tex.name = System.IO.Path.GetFileName(url);
                    item.item = tex;
                }

                item.ready = true;
            }


            // Runs whenever no local copy was used, which includes every URL not starting with
            // http.
            if (!item.ready)
            {
                using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture( url ))
                {
                    // Kept on the item while the request runs and cleared once it returns.
                    item.unityWebRequest = uwr;

                    yield return uwr.SendWebRequest();

                    item.unityWebRequest = null;

                    // On error, item.item is left unset and the failure is reported through the
                    // cache's onLoadError, if one is set.
                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        item.ready = false;
                        item.isError = true;
                        item.isNetworkError = uwr.isNetworkError;
                        item.isHttpError = uwr.isHttpError;
                        item.error = uwr.error;

                        if (item.cache.onLoadError != null)
                            item.cache.onLoadError(item);
                    }
                    else
                    {
                        item.ready = true;

                        if (createItemOnLoad)
                        {
                            item.item = DownloadHandlerTexture.GetContent( uwr );
                            item.item.name = System.IO.Path.GetFileName(url);
                        }

                        string newLocalURL = DrariFen.SolarBundles.GetPathFromURL(url, DrariFen.SolarBundles.Source.PersistentData);

                        string newLocalDirectoryPath = Path.GetDirectoryName(newLocalURL);

                        if (!Directory.Exists(newLocalDirectoryPath))
                            Directory.CreateDirectory(newLocalDirectoryPath);

                        // Saves the raw downloaded bytes rather than re-encoded pixels, creating
                        // the folder first if needed.
                        File.WriteAllBytes (newLocalURL, uwr.downloadHandler.data);
                    }
                }
            }

            item.loading = false;
            // Releases the caller that was added in LoadItem.
            item.cache.UnloadItem(item, this);
        }

        public static bool IsCached( string url )
        {
            return DrariFen.SolarBundles.CheckIfLocalFileExistsFromURL(url);
        }
    }
}
