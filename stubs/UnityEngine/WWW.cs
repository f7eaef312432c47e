// Stand-in for the Unity engine: WWW, a real HTTP(S) fetch on a background task (self-signed certificates accepted).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true });
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage r = await s_client.GetAsync(url))
					{
						m_bytes = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e) { m_error = (e.InnerException ?? e).Message; }
				m_done = true;
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public string error { get { return m_done ? m_error : null; } }
		public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Texture2D texture
		{
			get
			{
				ImageResult img = null;
				try { if (m_done && m_bytes.Length > 0) img = ImageResult.FromMemory(m_bytes, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { }
				// Data that is missing or not a decodable image gives a plain white 8x8 texture in
				// this stub, unlike Unity's WWW, which gives a small question-mark image.
				if (img == null)
				{
					var q = new Texture2D(8, 8);
					var white = new Color[64];
					Array.Fill(white, Color.white);
					q.SetPixels(white);
					return q;
				}
				var t = new Texture2D(img.Width, img.Height, img.SourceComp == ColorComponents.RedGreenBlueAlpha || img.SourceComp == ColorComponents.GreyAlpha ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
				var px = new Color[img.Width * img.Height];
				for (int y = 0; y < img.Height; y++)
					for (int x = 0; x < img.Width; x++)
					{
						int s = ((img.Height - 1 - y) * img.Width + x) * 4;
						px[y * img.Width + x] = new Color(img.Data[s] / 255f, img.Data[s + 1] / 255f, img.Data[s + 2] / 255f, img.Data[s + 3] / 255f);
					}
				t.SetPixels(px);
				return t;
			}
		}

		public static string EscapeURL(string s)
		{
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
	}
}
