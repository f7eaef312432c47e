// Stand-in for the game's web server: what p31/NetworkInterface.cs asks, on 127.0.0.1 (Kestrel, self-signed certificate made at start, state in memory).
// http  /version.txt                                   -> "VersionCode=N\nVersionDisplayCode=S\n"
// https /?service=register                             -> "id,secret"
// https /?service=set_score&user_id&secret&score       -> "OK" (score kept)
// https /?service=fb_link&user_id&secret&fb_token      -> "token,expiry" (unix seconds; token and expiry kept)
// https /?service=fb_unlink&user_id&secret             -> "OK" (link removed)
// http(s) /picture/RRGGBB.png                          -> a 4x4 PNG of that colour (pictures for the Facebook friends)
// Errors (unknown service, bad parameter, unknown id or wrong secret) answer a 4xx status, which WWW reports as its error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace GameServer
{
	public class Server
	{
		public class User
		{
			public string Id, Secret, FbToken;
			public int? Score;
			public long FbExpiry;
		}

		public int VersionCode = 1;
		public string VersionDisplay = "1.0";
		readonly Dictionary<string, User> m_users = new Dictionary<string, User>();
		WebApplication m_app;

		public static Server Start(int httpPort = 80, int httpsPort = 443)
		{
			X509Certificate2 cert = MakeCertificate();
			WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
			builder.WebHost.UseKestrel(k =>
			{
				k.Listen(IPAddress.Loopback, httpPort);
				k.Listen(IPAddress.Loopback, httpsPort, l => l.UseHttps(cert));
			});
			Server s = new Server();
			s.m_app = builder.Build();
			s.m_app.Run(s.Answer);
			s.m_app.StartAsync().GetAwaiter().GetResult();
			return s;
		}

		public void Stop()
		{
			m_app.StopAsync().GetAwaiter().GetResult();
			m_app.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}

		public User Find(string id)
		{
			lock (m_users) { User u; return m_users.TryGetValue(id, out u) ? u : null; }
		}

		static X509Certificate2 MakeCertificate()
		{
			using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
			{
				CertificateRequest req = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
				SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
				san.AddIpAddress(IPAddress.Loopback);
				san.AddDnsName("localhost");
				req.CertificateExtensions.Add(san.Build());
				req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
				using (X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
					return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
			}
		}

		Task Answer(HttpContext ctx)
		{
			int status = 200;
			string body;
			if (!ctx.Request.IsHttps && ctx.Request.Path == "/version.txt")
				body = "VersionCode=" + VersionCode + "\nVersionDisplayCode=" + VersionDisplay + "\n";
			else if (ctx.Request.IsHttps && ctx.Request.Path == "/")
				body = Service(ctx.Request.Query, ref status);
			else if (Regex.IsMatch(ctx.Request.Path.Value, "^/picture/[0-9a-fA-F]{6}\\.png$")) {
				ctx.Response.ContentType = "image/png";
				return ctx.Response.Body.WriteAsync(Png(uint.Parse(ctx.Request.Path.Value.Substring(9, 6), NumberStyles.HexNumber))).AsTask();
			}
			else { status = 404; body = "ERROR not found"; }
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			return ctx.Response.WriteAsync(body);
		}

		static byte[] Png(uint rgb)
		{
			MemoryStream pixels = new MemoryStream(), png = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest))
				for (int y = 0; y < 4; ++y) {
					z.WriteByte(0);
					for (int x = 0; x < 4; ++x) z.Write(new[] { (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb });
				}
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", new byte[] { 0, 0, 0, 4, 0, 0, 0, 4, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] td = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, td, 0);
			data.CopyTo(td, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in td) {
				crc ^= b;
				for (int k = 0; k < 8; ++k) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length)));
			s.Write(td);
			s.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)~crc)));
		}

		string Service(IQueryCollection q, ref int status)
		{
			string service = q["service"];
			lock (m_users)
			{
				if (service == "register")
				{
					User n = new User { Id = (m_users.Count + 1).ToString(CultureInfo.InvariantCulture), Secret = RandomNumberGenerator.GetHexString(32, true) };
					m_users[n.Id] = n;
					return n.Id + "," + n.Secret;
				}
				if (service != "set_score" && service != "fb_link" && service != "fb_unlink") { status = 400; return "ERROR unknown service"; }
				User u;
				if (!m_users.TryGetValue((string)q["user_id"] ?? "", out u) || u.Secret != q["secret"]) { status = 403; return "ERROR unknown user or wrong secret"; }
				switch (service)
				{
				case "set_score":
					int score;
					if (!int.TryParse(q["score"], NumberStyles.Integer, CultureInfo.InvariantCulture, out score)) { status = 400; return "ERROR bad score"; }
					u.Score = score;
					return "OK";
				case "fb_link":
					if (string.IsNullOrEmpty(q["fb_token"])) { status = 400; return "ERROR no token"; }
					u.FbToken = q["fb_token"];
					u.FbExpiry = DateTimeOffset.UtcNow.AddDays(60).ToUnixTimeSeconds();
					return u.FbToken + "," + u.FbExpiry;
				default:
					u.FbToken = null;
					u.FbExpiry = 0;
					return "OK";
				}
			}
		}

		static void Main(string[] args)
		{
			int http = args.Length > 0 ? int.Parse(args[0]) : 80, https = args.Length > 1 ? int.Parse(args[1]) : 443;
			Server s = Start(http, https);
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + http + " and https://127.0.0.1:" + https + " (Ctrl+C stops)");
			s.m_app.WaitForShutdown();
		}
	}
}
