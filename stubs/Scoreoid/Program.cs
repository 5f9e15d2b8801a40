// Score service stand-in (not the real web service): a small HTTPS server on 127.0.0.1 that keeps
// players, player data and scores and answers the game's form POSTs with the XML the game reads.
// Clients reach it as their proxy (https_proxy pointed at it): each connection opens a tunnel
// (CONNECT host:443), then TLS with a certificate for that host, issued by the stand-in's own
// authority, made at each start; a plain HTTP request is refused (the connection is closed).
// Usage: Scoreoid PORT [STORE [AUTHORITY]]: with STORE, a plain text file read at the start and
// written after each change (a record a line, its fields tab-separated and URI-escaped); without it,
// in memory only. AUTHORITY is where the authority's certificate is written (PEM), for clients to
// trust (SSL_CERT_FILE).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

/// <summary>
/// Every function is answered from the in-memory tables without reading any API key or game
/// identifier, so any form that names a known function gets a reply; the real Scoreoid service asks
/// for valid credentials on each call.
/// </summary>
public class ScoreService
{
	class Score { public string username, difficulty, data, platform; public int score; public DateTime date; }

	readonly Dictionary<string, Dictionary<string, string>> players = new Dictionary<string, Dictionary<string, string>>();
	readonly Dictionary<string, string> playerData = new Dictionary<string, string>();
	readonly List<Score> scores = new List<Score>();
	readonly object gate = new object();
	readonly string store;
	TcpListener listener;
	static readonly X509Certificate2 authority = MakeAuthority();
	static readonly Dictionary<string, X509Certificate2> certificates = new Dictionary<string, X509Certificate2>();

	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public static void Main(string[] args) {
		ScoreService service = new ScoreService(args.Length > 1 ? args[1] : null);
		if (args.Length > 2) WriteAuthority(args[2]);
		service.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
		Console.WriteLine("Score service stand-in listening on 127.0.0.1:" + service.Port);
		Thread.Sleep(Timeout.Infinite);
	}

	public ScoreService(string argStore = null) {
		store = argStore;
		if (store == null || !File.Exists(store)) return;
		foreach (string line in File.ReadAllLines(store)) {
			string[] f = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
			if (f[0] == "player") {
				players[f[1]] = new Dictionary<string, string>();
				for (int i = 2; i + 1 < f.Length; i += 2) players[f[1]][f[i]] = f[i + 1];
			} else if (f[0] == "data") {
				playerData[f[1]] = f[2];
			} else if (f[0] == "score") {
				scores.Add(new Score { username = f[1], score = int.Parse(f[2]), difficulty = f[3], data = f[4], platform = f[5],
					date = DateTime.Parse(f[6], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) });
			}
		}
	}

	// Writes the whole store anew (kept in memory only when no file was named).
	void Save() {
		if (store == null) return;
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, Dictionary<string, string>> p in players) {
			lines.Add(Line(new[] { "player", p.Key }.Concat(p.Value.SelectMany(kv => new[] { kv.Key, kv.Value }))));
		}
		foreach (KeyValuePair<string, string> d in playerData) lines.Add(Line(new[] { "data", d.Key, d.Value }));
		foreach (Score s in scores) lines.Add(Line(new[] { "score", s.username, s.score.ToString(), s.difficulty, s.data, s.platform, s.date.ToString("o") }));
		File.WriteAllLines(store, lines);
	}

	static string Line(IEnumerable<string> argFields) { return string.Join("\t", argFields.Select(Uri.EscapeDataString)); }

	public void Start(int argPort) {
		listener = new TcpListener(IPAddress.Loopback, argPort);
		listener.Start();
		new Thread(() => {
			while (true) {
				TcpClient client;
				try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(client));
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Stop(); }

	static X509Certificate2 MakeAuthority() {
		CertificateRequest request = new CertificateRequest("CN=Score service stand-in authority", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
		request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
		return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
	}

	public static void WriteAuthority(string argPath) { File.WriteAllText(argPath, authority.ExportCertificatePem()); }

	// The certificate the service shows for argHost, issued by the authority.
	static X509Certificate2 CertificateFor(string argHost) {
		lock (certificates) {
			X509Certificate2 c;
			if (certificates.TryGetValue(argHost, out c)) return c;
			RSA key = RSA.Create(2048);
			CertificateRequest request = new CertificateRequest("CN=" + argHost, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
			names.AddDnsName(argHost);
			request.CertificateExtensions.Add(names.Build());
			using (X509Certificate2 issued = request.Create(authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), Guid.NewGuid().ToByteArray())) {
				return certificates[argHost] = issued.CopyWithPrivateKey(key);
			}
		}
	}

	void Serve(TcpClient argClient) {
		using (argClient)
		using (Stream tunnel = argClient.GetStream()) {
			try {
				string[] connect = ReadLine(tunnel).Split(' ');
				if (connect[0] != "CONNECT" || connect.Length < 2) return;
				while (ReadLine(tunnel).Length > 0) {
				}
				byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
				tunnel.Write(established, 0, established.Length);
				SslStream stream = new SslStream(tunnel);
				stream.AuthenticateAsServer(CertificateFor(connect[1].Split(':')[0]));
				string requestLine = ReadLine(stream);
				int length = 0;
				for (string header = ReadLine(stream); header.Length > 0; header = ReadLine(stream)) {
					if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
				}
				byte[] body = new byte[length];
				for (int read = 0; read < length; ) {
					int n = stream.Read(body, read, length - read);
					if (n <= 0) break;
					read += n;
				}
				string[] request = requestLine.Split(' ');
				string target = request.Length > 1 ? request[1] : "";
				string path = target.Split('?')[0];
				string answer = path.StartsWith("/v1/") ? Handle(path.Substring(4), ParseForm(Encoding.UTF8.GetString(body))) : null;
				byte[] payload = Encoding.UTF8.GetBytes(answer ?? "<error>Not found</error>");
				string head = "HTTP/1.1 " + (answer == null ? "404 Not Found" : "200 OK") + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " +
					payload.Length + "\r\nConnection: close\r\n\r\n";
				stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
				stream.Write(payload, 0, payload.Length);
				stream.Flush();
			} catch (IOException) {
			} catch (System.Security.Authentication.AuthenticationException) {
			}
		}
	}

	static string ReadLine(Stream argStream) {
		StringBuilder sb = new StringBuilder();
		for (int b = argStream.ReadByte(); b >= 0 && b != '\n'; b = argStream.ReadByte()) {
			if (b != '\r') sb.Append((char)b);
		}
		return sb.ToString();
	}

	static Dictionary<string, string> ParseForm(string argBody) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in argBody.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	static string Field(Dictionary<string, string> argForm, string argName) {
		string v;
		return argForm.TryGetValue(argName, out v) ? v : "";
	}

	static string Esc(string argText) { return SecurityElement.Escape(argText ?? ""); }

	// One service function: the form as the game sends it in, the XML the game reads out.
	public string Handle(string argFunction, Dictionary<string, string> argForm) {
		lock (gate) {
			string user = Field(argForm, "username");
			switch (argFunction) {
			case "createPlayer":
				if (user.Length == 0 || players.ContainsKey(user)) return "<error>Player already exists or no username</error>";
				players[user] = new Dictionary<string, string>(argForm);
				Save();
				return "<success>The player has been created</success>";
			case "editPlayer":
				if (!players.ContainsKey(user)) return "<error>Player not found</error>";
				foreach (KeyValuePair<string, string> kv in argForm) players[user][kv.Key] = kv.Value;
				Save();
				return "<success>The player has been updated</success>";
			case "setPlayerData":
				if (!players.ContainsKey(user)) return "<error>Player not found</error>";
				playerData[user + "\n" + Field(argForm, "key")] = Field(argForm, "value");
				Save();
				return "<success>The player data has been saved</success>";
			case "getPlayerData": {
				string key = Field(argForm, "key"), value;
				if (!playerData.TryGetValue(user + "\n" + key, out value)) return "<error>No data for this key</error>";
				return "<player><" + key + ">" + Esc(value) + "</" + key + "></player>";
			}
			case "createScore": {
				int score;
				if (user.Length == 0 || !int.TryParse(Field(argForm, "score"), out score)) return "<error>A username and a score are needed</error>";
				scores.Add(new Score { username = user, score = score, difficulty = Field(argForm, "difficulty"), data = Field(argForm, "data"),
					platform = Field(argForm, "platform"), date = DateTime.UtcNow });
				Save();
				return "<success>The score has been saved</success>";
			}
			case "getScores":
			case "getBestScores": {
				List<Score> list = Ranked(argForm, argFunction == "getBestScores");
				StringBuilder sb = new StringBuilder("<scores>");
				foreach (Score s in Limit(list, Field(argForm, "limit"))) {
					Dictionary<string, string> p;
					players.TryGetValue(s.username, out p);
					sb.Append("<player username=\"" + Esc(s.username) + "\" first_name=\"" + Esc(p == null ? "" : Field(p, "first_name")) + "\">");
					sb.Append(ScoreXml(s)).Append("</player>");
				}
				return sb.Append("</scores>").ToString();
			}
			case "getPlayerRank": {
				int rank = Ranked(argForm, true).FindIndex(s => s.username == user) + 1;
				return rank == 0 ? "<error>The player has no score</error>" : "<rank>" + rank + "</rank>";
			}
			case "getPlayerScores": {
				List<Score> list = Ranked(argForm, false).Where(s => s.username == user).ToList();
				return "<scores>" + string.Concat(Limit(list, Field(argForm, "limit")).Select(ScoreXml)) + "</scores>";
			}
			default:
				return "<error>Unknown function " + Esc(argFunction) + "</error>";
			}
		}
	}

	static string ScoreXml(Score argScore) {
		return "<score score=\"" + argScore.score + "\" difficulty=\"" + Esc(argScore.difficulty) + "\" data=\"" + Esc(argScore.data) +
			"\" platform=\"" + Esc(argScore.platform) + "\" created=\"" + argScore.date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\"/>";
	}

	// Scores of the asked difficulty and dates, highest first; with argBest only each player's best.
	List<Score> Ranked(Dictionary<string, string> argForm, bool argBest) {
		string difficulty = Field(argForm, "difficulty");
		DateTime from;
		bool dated = DateTime.TryParseExact(Field(argForm, "start_date"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out from);
		IEnumerable<Score> list = scores.Where(s => (difficulty.Length == 0 || s.difficulty == difficulty) && (!dated || s.date >= from))
			.OrderByDescending(s => s.score);
		if (argBest) list = list.GroupBy(s => s.username).Select(g => g.First()).OrderByDescending(s => s.score);
		return list.ToList();
	}

	// limit is "count" or "first,count", first being the 1-based rank.
	static IEnumerable<Score> Limit(List<Score> argList, string argLimit) {
		string[] p = argLimit.Split(',');
		int first, count;
		if (p.Length == 2 && int.TryParse(p[0], out first) && int.TryParse(p[1], out count)) return argList.Skip(Math.Max(first, 1) - 1).Take(count);
		if (int.TryParse(argLimit, out count)) return argList.Take(count);
		return argList;
	}
}
