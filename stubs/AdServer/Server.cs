// Stand-in for the game maker's ad server: answers the ad endpoints (pre-ad, banner and video lists, interstitials, redirects, logs) over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace AdServer
{
	/// <summary>
	/// A small HTTP server reached through HTTP_PROXY: the game asks for its own host names with
	/// absolute URLs, and the answer is chosen by the end of the path (see DESIGN.md). Each
	/// request is logged with its form fields.
	/// </summary>
	public class Server
	{
		/// <summary>Banner provider codes in order (unity_ad.pl).</summary>
		public string BannerList = "a=2&b=1&c=5";
		/// <summary>Video networks in order; the first may carry ":seconds" of cooldown (videoad_unity_*.pl).</summary>
		public string VideoList = "qualatra:0,vungle,adcolony,admobinterstitial,qualatrainterstitial";
		/// <summary>Seconds before the next video list may be fetched (adnw_unity.pl).</summary>
		const string PlayedLogAnswer = "0";
		/// <summary>Where redirects send the player; the ad's name is added as the query.</summary>
		const string StoreUrl = "http://store.apps.example/details/";

		/// <summary>Each request as logged: method, URL and form fields.</summary>
		public readonly List<string> Requests = new List<string>();

		readonly HttpListener listener;
		int served;

		Server(HttpListener listener) { this.listener = listener; }

		/// <summary>Starts listening on the port for any host name (proxied requests).</summary>
		public static Server Start(int port)
		{
			HttpListener l = new HttpListener();
			l.Prefixes.Add("http://+:" + port + "/");
			l.Start();
			Server s = new Server(l);
			Thread t = new Thread(s.Loop) { IsBackground = true, Name = "AdServer" };
			t.Start();
			return s;
		}

		public void Stop()
		{
			listener.Close();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); }
				catch (Exception) { return; } // stopped
				ThreadPool.QueueUserWorkItem(delegate { Serve(c); });
			}
		}

		void Serve(HttpListenerContext c)
		{
			try
			{
				Dictionary<string, string> form = Fields(c.Request);
				StringBuilder line = new StringBuilder(c.Request.HttpMethod + " " + c.Request.Url);
				foreach (KeyValuePair<string, string> f in form) line.Append(' ').Append(f.Key).Append('=').Append(f.Value);
				lock (Requests) Requests.Add(line.ToString());
				Console.WriteLine(line);
				Answer(c, form);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
				try { c.Response.StatusCode = 500; c.Response.Close(); } catch (Exception) { }
			}
		}

		/// <summary>The query's and the posted form's fields.</summary>
		static Dictionary<string, string> Fields(HttpListenerRequest r)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string body = string.Empty;
			if (r.HasEntityBody)
				using (StreamReader sr = new StreamReader(r.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
			foreach (string part in (r.Url.Query.TrimStart('?') + "&" + body).Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
				form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(part.Substring(eq + 1));
			}
			return form;
		}

		void Answer(HttpListenerContext c, Dictionary<string, string> form)
		{
			string path = c.Request.Url.AbsolutePath;
			string file = path.Substring(path.LastIndexOf('/') + 1);
			string name = file.Contains(".") ? file.Substring(0, file.LastIndexOf('.')) : file;
			int n = Interlocked.Increment(ref served);
			bool landscape = Get(form, "r_adtype") == "l";

			if (file == "pread.pl" || file == "postad.pl")
			{
				string ad = name + "_" + n + (landscape ? "_landscape" : string.Empty);
				Png(c, ad, landscape ? 800 : 480, landscape ? 480 : 800, n);
			}
			else if (file == "houseads.pl")
				Png(c, "banner_" + n, 320, 50, n);
			else if (file == "appspot.pl")
				Png(c, "appspot_" + n, 114, 114, n);
			else if (file.EndsWith(".png"))
				Png(c, name, name.EndsWith("_landscape") ? 800 : 480, name.EndsWith("_landscape") ? 480 : 800, name.GetHashCode());
			else if (file == "more_apps.pl" || (file.Contains("redirect") && file.EndsWith(".pl")))
				Text(c, StoreUrl + "?id=" + (Get(form, "qualatraadid") ?? c.Request.Url.Query.TrimStart('?')) + "&from=" + Get(form, "app_name"));
			else if (file == "unity_ad.pl")
				Text(c, BannerList);
			else if (file.StartsWith("videoad_unity_") && file.EndsWith(".pl"))
				Text(c, VideoList);
			else if (file.StartsWith("interstitial") && file.EndsWith(".pl"))
			{
				string ad = "interstitial_" + n;
				string at = "http://" + c.Request.Url.Host + path.Substring(0, path.LastIndexOf('/') + 1);
				Text(c, ad + "§p§" + at + ad + ".png§l§" + at + ad + "_landscape.png");
			}
			else if (file == "adnw_unity.pl")
				Text(c, PlayedLogAnswer);
			else if (file == "a.pl")
				Text(c, "ok");
			else
			{
				c.Response.StatusCode = 404;
				c.Response.Close();
			}
		}

		static string Get(Dictionary<string, string> form, string key)
		{
			string v;
			return form.TryGetValue(key, out v) ? v : null;
		}

		static void Text(HttpListenerContext c, string text)
		{
			c.Response.ContentType = "text/plain; charset=utf-8";
			Send(c, Encoding.UTF8.GetBytes(text));
		}

		static void Png(HttpListenerContext c, string name, int width, int height, int seed)
		{
			c.Response.ContentType = "image/png";
			c.Response.AddHeader("Content-Disposition", "inline; filename=\"" + name + ".png\"");
			Random r = new Random(seed);
			Send(c, EncodePng(width, height, (byte)r.Next(256), (byte)r.Next(256), (byte)r.Next(256)));
		}

		static void Send(HttpListenerContext c, byte[] data)
		{
			c.Response.ContentLength64 = data.Length;
			c.Response.OutputStream.Write(data, 0, data.Length);
			c.Response.Close();
		}

		/// <summary>A plain RGB PNG of one colour, with a darker frame so the size shows.</summary>
		static byte[] EncodePng(int width, int height, byte red, byte green, byte blue)
		{
			MemoryStream raw = new MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0); // filter: none
				for (int x = 0; x < width; x++)
				{
					bool edge = x < 4 || y < 4 || x >= width - 4 || y >= height - 4;
					raw.WriteByte(edge ? (byte)(red / 2) : red);
					raw.WriteByte(edge ? (byte)(green / 2) : green);
					raw.WriteByte(edge ? (byte)(blue / 2) : blue);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;  // bits per sample
			header[9] = 2;  // colour type: RGB
			Chunk(png, "IHDR", header);
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[4];
			BigEndian(b, 0, (uint)data.Length);
			s.Write(b, 0, 4);
			byte[] typed = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
			Array.Copy(data, 0, typed, 4, data.Length);
			s.Write(typed, 0, typed.Length);
			BigEndian(b, 0, Crc(typed));
			s.Write(b, 0, 4);
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static uint Crc(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte d in data)
			{
				crc ^= d;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return crc ^ 0xFFFFFFFF;
		}

		/// <summary>
		/// Runs the server until killed: [PORT] (default 8099) [--banners LIST] [--videos LIST]
		/// (the lists unity_ad.pl and videoad_unity_*.pl answer; the built-in ones by default).
		/// </summary>
		public static int Main(string[] args)
		{
			int port = 8099;
			string banners = null, videos = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--banners" && i + 1 < args.Length) banners = args[++i];
				else if (args[i] == "--videos" && i + 1 < args.Length) videos = args[++i];
				else port = int.Parse(args[i]);
			}
			Server s = Start(port);
			s.BannerList = banners ?? s.BannerList;
			s.VideoList = videos ?? s.VideoList;
			Console.WriteLine("ad server listening on port " + port + "; point HTTP_PROXY at http://127.0.0.1:" + port);
			Console.WriteLine("banner list: " + s.BannerList + "; video list: " + s.VideoList);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
