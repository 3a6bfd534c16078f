/*
 * Supplies paths to cache folders under Application.persistentDataPath and deletes them. Each
 * property getter creates its folder if it is missing before returning the path, so reading a
 * property changes the disk. clear either removes three of these folders or deletes one given file
 * or folder path.
 */
using UnityEngine;
using MEC;

namespace UnitySDKs
{
    public class UnitySDK
    {
        public static string unitysdk_utilities_cache
        {
            get
            {
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "/unitysdk_utilities_cache"))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/unitysdk_utilities_cache");
                }
                return Application.persistentDataPath + "/unitysdk_utilities_cache";
            }
        }
        public static string unitysdk_texture_cache
        {
            get
            {
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "/unitysdk_texture_cache"))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/unitysdk_texture_cache");
                }
                return Application.persistentDataPath + "/unitysdk_texture_cache";
            }
        }
        /// <summary>
        /// clear() with no argument does not delete this folder, unlike the other three.
        /// </summary>
        public static string unitysdk_persistentDataPath_cache
        {
            get
            {
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "/unitysdk_cache"))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/unitysdk_cache");
                }
                return Application.persistentDataPath + "/unitysdk_cache";
            }
        }
        public static string unitysdk_language_cache
        {
            get
            {
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "/unitysdk_language_cache"))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/unitysdk_language_cache");
                }
                return Application.persistentDataPath + "/unitysdk_language_cache";
            }
        }


        /// <summary>
        /// With null, removes the utilities, texture and language folders recursively. Otherwise it
        /// deletes the named file or directory, and returns early on a blank or whitespace-only
        /// string.
        /// </summary>
        public static void clear(string path = null)
        {
            if (path == null)
            {
                // Reading the property here recreates the folder if it is missing, so this Exists
                // check always passes before the delete.
                if (System.IO.Directory.Exists(unitysdk_utilities_cache))
                {
                    System.IO.Directory.Delete(unitysdk_utilities_cache, true);
                }
                if (System.IO.Directory.Exists(unitysdk_texture_cache))
                {
                    System.IO.Directory.Delete(unitysdk_texture_cache, true);
                }
                if (System.IO.Directory.Exists(unitysdk_language_cache))
                {
                    System.IO.Directory.Delete(unitysdk_language_cache, true);
                }
            }
            else
            {
                if (path.Trim() == string.Empty)
                {
                    return;
                }


                // Both checks run, so a path naming either a file or a directory is removed, and a
                // missing path does nothing.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }


                if (System.IO.Directory.Exists(path))
                {
                    // Passing true deletes the contents as well; without it, a non-empty directory
                    // would throw.
                    System.IO.Directory.Delete(path,true);
                }
            }
        }



    }
}
