/*
 * Queue of texture loads bound to the texture loader's cache. It reads sizes from the loader's
 * file size table for size-based progress, and skips loading when every URL already has a local
 * file.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TurboEngine
{
    public class TexturesQueue : CacheQueue<Texture2D>
    {
        /// <summary>
        /// Reads TexturesLoader.Instance during construction, so the loader singleton must be
        /// reachable then.
        /// </summary>
        public TexturesQueue(params string[] urls) : base(TexturesLoader.Instance.cache, urls)
        {

        }

        public TexturesQueue(List<string> urls) : base(TexturesLoader.Instance.cache, urls.ToArray())
        {

        }

        /// <summary>
        /// Returns false at the first item of unknown size, leaving the sums partial. Items with an
        /// error count toward sizeFull only. For example, sizes 10 and 30 at progress 1.0 and 0.5
        /// give 25 of 40.
        /// </summary>
        public override bool GetProgressBasedOnSize( out float sizeLoaded, out float sizeFull )
        {
            sizeLoaded = 0;
            sizeFull = 0;

            foreach( CacheItem<Texture2D> cacheItem in cacheItems )
            {
                var itemSize = TexturesLoader.Instance.fileSizes.GetFileSize( cacheItem.url );
                if( itemSize <= 0 )
                    return false;

                sizeFull = sizeFull + itemSize;

                if( !cacheItem.isError )
                {
                    sizeLoaded = sizeLoaded + cacheItem.GetProgress() * itemSize;
                }
            }

            return true;
        }

        public float GetKnownSize()
        {
            float knownSize = 0;

            foreach( string url in urls )
            {
                var itemSize = TexturesLoader.Instance.fileSizes.GetFileSize( url );
                if( itemSize > 0 )
                    knownSize += itemSize;
            }

            return knownSize;
        }

        public bool IsCached()
        {
            // A null or empty list counts as cached.
            if( urls == null || urls.Length <= 0 )
                return true;

            foreach( var item in urls )
            {
                if( !TexturesSource.IsCached( item ))
                {
                    return false;
                }
            }

            return true;
        }

        public bool LoadIfNotCached()
        {
            return LoadIfNotCached( this );
        }

        /// <summary>
        /// Returns true only when a load was started.
        /// </summary>
        public bool LoadIfNotCached( object caller )
        {
            if( IsCached() )
            {
                return false;
            }

            Load( caller );
            return true;
        }
    }
}
