using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;

namespace UnitySDKs
{
    public static class UnitySDK_WWW
    {
        public static WWW_timeout Timeout(this WWW _this, MonoBehaviour monoBehaviour, int value, System.Action callback)
        {
            WWW_timeout www_timeout = new WWW_timeout();
            www_timeout.value = value;
            www_timeout.callback = callback;
            www_timeout.timeout = false;
            if (value > 0)
            {
                Timing.RunCoroutine(RealtimeWait(www_timeout));
            }
            return www_timeout;
        }

        public static bool GetState(this WWW _this, MonoBehaviour monoBehaviour, WWW_timeout www)
        {
            if (www.timeout == false)
            {
                www.callback = null;
            }

            return www.timeout;
        }

        static IEnumerator<float> RealtimeWait(WWW_timeout www)
        {
            yield return Timing.WaitForSeconds(www.value);
            www.timeout = true;
            if (www.callback != null)
                www.callback();
        }

        public static void LoadImage(MonoBehaviour monoBehaviour, string url, bool isLocal, System.Action<Texture2D> callback, int timer = 0)
        {
            if (url == null || url.Trim() == string.Empty)
            {
                if (callback != null)
                    callback(null);
                return;
            }
            Timing.RunCoroutine(___WWW_Image(url, isLocal, monoBehaviour, callback, false, timer));
        }


        public static void LoadImageFromCacheOrDownload(MonoBehaviour monoBehaviour, string url, bool isLocal, System.Action<Texture2D> callback, int timer = 0)
        {
            if (url == null || url.Trim() == string.Empty)
            {
                if (callback != null)
                    callback(null);
                return;
            }
            Timing.RunCoroutine(___WWW_Image(url, isLocal, monoBehaviour, callback, true, timer));
        }


        static IEnumerator<float> ___WWW_Image(string url, bool isLocal, MonoBehaviour monoBehaviour, System.Action<Texture2D> callback, bool cache, int timer)
        {
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Replace("\n\t", string.Empty).Replace("\n", string.Empty).Trim();
            }


            WWW www = null;
            bool isFromCache = false;
            if (cache)
            {
                int slash = url.LastIndexOf('/');
                string parenturl = slash >= 0 ? url.Substring(0, slash) : string.Empty;
                if (!System.IO.Directory.Exists(UnitySDK.unitysdk_persistentDataPath_cache + "/" + parenturl))
                {
                    System.IO.Directory.CreateDirectory(UnitySDK.unitysdk_persistentDataPath_cache + "/" + parenturl);
                }
                parenturl = null;
                if (isLocal == true && System.IO.File.Exists(UnitySDK.unitysdk_persistentDataPath_cache + "/" + url))
                {
                    isFromCache = true;
                    www = new WWW("file:///" + UnitySDK.unitysdk_persistentDataPath_cache + "/" + url);
                }
                else
                {
                    if (url.Contains(".panxbundle"))
                    {
                        www = new WWW("https://storage.example/v1/images/bundles/Android/" + url);
                    }
                    else
                    {
                        www = new WWW("https://storage.example/v1/images/" + url);
                    }
                }
            }
            else
            {
                if (url.Contains(".panxbundle"))
                {
                    www = new WWW("https://storage.example/v1/images/bundles/Android/" + url);
                }
                else
                {
                    www = new WWW("https://storage.example/v1/images/" + url);
                }
            }

            WWW_timeout www_timeout = null;
            if (isFromCache == false)
            {
                www_timeout = www.Timeout(monoBehaviour, 30, () =>
                {
                    if (timer <= 0)
                    {
                        if (callback != null)
                            callback(null);
                    }
                    else
                    {
                        timer--;
                        //重新加载
                        Timing.RunCoroutine(___WWW_Image(url, isLocal, monoBehaviour, callback, cache, timer));
                    }
                });
            }

            yield return Timing.WaitUntilDone(www);

            if (isFromCache == false)
            {
                if (www.GetState(monoBehaviour, www_timeout) == false && www.isDone == true)
                {
                    if (www.error == null)
                    {
                        if (www.url.Contains(".panxbundle"))
                        {
                            var bundle = www.assetBundle;
                            if (bundle != null)
                            {
                                var objs = bundle.LoadAllAssets();
                                Texture2D t = null;
                                for (int i = 0; i < objs.Length; i++)
                                {
                                    t = objs[i] as Texture2D;
                                    if (t != null)
                                        break;
                                }

                                if (callback != null)
                                    callback(t);

                                if (cache)
                                {
                                    var data_save = www.bytes;
                                    var unitysdk_persistentDataPath_cache = UnitySDK.unitysdk_persistentDataPath_cache;
                                    yield return Threading.SwitchToExternalThread(System.Threading.ThreadPriority.Normal);
                                    System.IO.File.WriteAllBytes(unitysdk_persistentDataPath_cache + "/" + url, data_save);
                                    yield return Threading.SwitchBackToGUIThread;
                                }
                                bundle.Unload(false);
                                bundle = null;
                            }
                            else
                            {
                                if (callback != null)
                                    callback(null);

                                MainManager.Instance.Unity2Native.Log_message("网络-图片加载错误[AssetBundle有问题]：" + www.url);
                            }
                        }
                        else
                        {
                            var tex = www.texture;
                            if (callback != null)
                                callback(tex);
#if !UNITY_WEBPLAYER && !UNITY_WEBGL && !UNITY_EDITOR
                            if (cache)
                            {
                                var data_save = www.bytes;
                                var unitysdk_persistentDataPath_cache = UnitySDK.unitysdk_persistentDataPath_cache;
                                yield return Threading.SwitchToExternalThread(System.Threading.ThreadPriority.Normal);
                                System.IO.File.WriteAllBytes(unitysdk_persistentDataPath_cache + "/" + url, data_save);
                                yield return Threading.SwitchBackToGUIThread;
                            }
#endif
                        }
                    }
                    else
                    {
                        if (timer <= 0)
                        {
                            if (callback != null)
                                callback(null);

                            MainManager.Instance.Unity2Native.Log_message("网络-图片加载错误：" + www.url);
                        }
                        else
                        {
                            timer--;
                            //重新加载
                            Timing.RunCoroutine(___WWW_Image(url, isLocal, monoBehaviour, callback, cache, timer));
                        }
                    }
                    www.Dispose();
                }
                else
                {
                    // Timed out: the timeout callback has answered, and the request is released.
                    www.Dispose();
                }
            }
            else if (www.isDone == true)
            {
                if (www.error == null)
                {
                    if (www.url.Contains(".panxbundle"))
                    {
                        var bundle = www.assetBundle;
                        if (bundle != null)
                        {
                            var objs = bundle.LoadAllAssets();
                            Texture2D t = null;
                            for (int i = 0; i < objs.Length; i++)
                            {
                                t = objs[i] as Texture2D;
                                if (t != null)
                                    break;
                            }

                            if (callback != null)
                                callback(t);

                            bundle.Unload(false);
                            bundle = null;
                        }
                        else
                        {
                            if (callback != null)
                                callback(null);

                            MainManager.Instance.Unity2Native.Log_message("缓存-图片加载错误[AssetBundle有问题]：" + www.url);
                        }
                    }
                    else
                    {
                        if (callback != null)
                            callback(www.texture);
                    }
                }
                else
                {
                    if (callback != null)
                        callback(null);

                    MainManager.Instance.Unity2Native.Log_message("缓存-图片加载错误：" + www.url);
                }
                www.Dispose();
            }
        }

    }
}
