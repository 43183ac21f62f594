/*
 * Thin generic wrappers over the ASP.NET application cache of the current request. The Add
 * overloads store an object under a key, Exists and Get read it back, and Clear removes it. Every
 * call goes through HttpContext.Current, so these methods throw when called outside a request.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace Torritix.Services.PHome.Web.Classes
{
    public static class CacheHelper
    {
        public static void Add<T>(T o, string key)
        {
            // Insert replaces any item already stored under the key, so a repeated Add overwrites
            // the old item rather than failing.
            HttpContext.Current.Cache.Insert(key, o);
        }

        public static void Add<T>(T o, string key, CacheDependency dependencies)
        {
            HttpContext.Current.Cache.Insert(key, o, dependencies);
        }

        public static void Add<T>(T o, string key, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration)
        {
            HttpContext.Current.Cache.Insert(key, o, dependencies, absoluteExpiration, slidingExpiration);
        }

        public static void Add<T>(T o, string key, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemUpdateCallback onUpdateCallback)
        {
            HttpContext.Current.Cache.Insert(key, o, dependencies, absoluteExpiration, slidingExpiration, onUpdateCallback);
        }

        public static void Add<T>(T o, string key, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallBack)
        {
            HttpContext.Current.Cache.Insert(key, o, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallBack);
        }

        public static void Clear(string key)
        {
            HttpContext.Current.Cache.Remove(key);
        }

        public static bool Exists(string key)
        {
            // The cache cannot hold null values, so a null lookup means the key is absent or the
            // item has expired.
            return HttpContext.Current.Cache[key] == null ? false : true;
        }

        /// <summary>
        /// Returns true with the cached item when it is present. On a missing key or a failed cast
        /// to T, it returns false with default(T), for example 0 for int.
        /// </summary>
        public static bool Get<T>(string key, out T value)
        {
            try
            {
                if (!Exists(key))
                {
                    value = default(T);
                    return false;
                }

                value = (T)HttpContext.Current.Cache[key];
            }
            catch
            {
                value = default(T);
                return false;
            }

            return true;
        }
    }
}
