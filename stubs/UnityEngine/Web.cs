// Stand-in for the Unity engine (UnityEngine): WWW, an HTTP GET (or file://) run in the background; a coroutine
// that yields it goes on when it is done. Written from the game's calls.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<byte[]> request;
		readonly string address;

		public WWW(string url)
		{
			address = url;
			request = Fetch(url);
		}

		static async Task<byte[]> Fetch(string url)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile)
				return File.ReadAllBytes(uri.LocalPath);
			using (HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
		}

		public string url { get { return address; } }
		public bool isDone { get { return request.IsCompleted; } }

		public string error
		{
			get
			{
				if (!request.IsCompleted || !request.IsFaulted)
					return null;
				Exception e = request.Exception.GetBaseException();
				return e.Message;
			}
		}

		public byte[] bytes { get { return request.IsCompleted && !request.IsFaulted ? request.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>The downloaded image; an 8x8 blank when the bytes are no PNG or JPEG.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public void Dispose() { }
	}
}
