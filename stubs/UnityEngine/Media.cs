// Stand-in for UnityEngine's sprites, textures, audio and WWW (Unity's engine): no pixels are decoded and no sound is made.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        internal byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped here, unlike Unity, whose Sprite keeps it as its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; internal set; }

        public void Play() => isPlaying = clip != null && enabled && gameObject.activeInHierarchy;
        public void Stop() => isPlaying = false;
    }

    public sealed class AudioListener : Behaviour { }

    // A GET on a worker thread through the proxy named by http_proxy (read at each request).
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool finished;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            ThreadPool.QueueUserWorkItem(_ => Fetch());
        }

        public string url { get; }
        public bool isDone => finished;
        public override bool keepWaiting => !finished;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public string error => failure;
        /// <summary>
        /// Each read gives a new 0 by 0 texture that holds the raw downloaded bytes, while Unity
        /// decodes the image, so the width and height are the picture's.
        /// </summary>
        public Texture2D texture => new Texture2D(0, 0) { data = bytes };

        public void Dispose() { }

        void Fetch()
        {
            try
            {
                using (var client = new WebClient())
                {
                    string proxy = Environment.GetEnvironmentVariable("http_proxy");
                    client.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy);
                    data = client.DownloadData(url);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                failure = (int)response.StatusCode + " " + response.StatusDescription;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finished = true;
        }
    }
}
