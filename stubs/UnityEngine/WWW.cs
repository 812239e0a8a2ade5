// Stand-in for the Unity engine: WWW over HTTP with the framework's client (it honours HTTP_PROXY/HTTPS_PROXY).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// The request starts at once; the first look at the result waits for it, so runs repeat frame for frame.
	public class WWW : IDisposable
	{
		static HttpClient client;
		Task<HttpResponseMessage> task;
		byte[] data;
		bool finished;

		public WWW(string url)
		{
			if (client == null) client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
			try { task = client.GetAsync(url); }
			catch (Exception) { }
		}

		internal void Wait()
		{
			if (finished) return;
			finished = true;
			if (task == null) return;
			try
			{
				HttpResponseMessage r = task.GetAwaiter().GetResult();
				data = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			}
			catch (Exception) { data = null; }
		}

		public float progress { get { Wait(); return 1f; } }
		public string text
		{
			get
			{
				Wait();
				if (data == null) return "";
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public Texture2D texture
		{
			get
			{
				Wait();
				if (data == null) return null;
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(data);
				return t;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { Wait(); if (data != null) tex.LoadImage(data); }
		public void Dispose() { }
	}
}
