// Stand-in for the game's master server: it speaks the line protocol that Assembly-CSharp/MasterServer.cs
// (MaterServerRequest) writes and reads, keeps accounts, sessions and invitations in memory and
// listens on 127.0.0.1 only. There is no mail: register prints the activation code on this console.
// Usage: dotnet run --project stubs/MasterServer [port]   (or MASTER_SERVER_PORT; default 24851)
// In another process (the tests): MasterServerStandIn.Start(port, console).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

class Account
{
	public int Id; // 0 until activated
	public string Email, Name, Password, Code, Session;
	public int PlayerLevel, Level;
	public DateTime Seen;
	public List<string> Invitations = new List<string>();
}

public static class MasterServerStandIn
{
	const string SECRET = "<MASTER_SERVER_SECRET>";
	static readonly Dictionary<string, int> lineCount = new Dictionary<string, int> {
		["register"] = 3, ["activate"] = 2, ["login"] = 2, ["logout"] = 2, ["adimage"] = 0,
		["getbestcluster"] = 2, ["inviteplayer"] = 5, ["getonlineinfo"] = 7 };
	static readonly object sync = new object();
	static readonly Dictionary<string, Account> byEmail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
	static readonly Dictionary<int, Account> byId = new Dictionary<int, Account>();
	static readonly byte[] adImage = MakePng(256, 64); // the client makes a 256x64 texture and sprite of it
	static readonly HashSet<int> listening = new HashSet<int>();
	static TextWriter console = Console.Out;

	static void Main(string[] args)
	{
		Start(int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("MASTER_SERVER_PORT") ?? "24851"));
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Listens on 127.0.0.1:port on a background thread and returns once it listens; a second
	/// call for a port already listened on only sets the console. The server prints (the activation
	/// codes too) on console, if given, else on Console.Out.</summary>
	public static void Start(int port = 24851, TextWriter console = null)
	{
		lock (sync) {
			MasterServerStandIn.console = console ?? Console.Out;
			if (listening.Contains(port))
				return;
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			listening.Add(port);
			MasterServerStandIn.console.WriteLine("master server stand-in listening on 127.0.0.1:" + port);
			new Thread(() => {
				while (true) {
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client) {
			try {
				client.ReceiveTimeout = 5000;
				client.SendTimeout = 5000;
				NetworkStream stream = client.GetStream();
				StreamReader rd = new StreamReader(stream);
				StreamWriter wr = new StreamWriter(stream) { NewLine = "\n" };
				string command = rd.ReadLine() == SECRET ? rd.ReadLine() : null;
				string[] lines = new string[command != null && lineCount.ContainsKey(command) ? lineCount[command] : 0];
				for (int i = 0; i < lines.Length; i++)
					lines[i] = rd.ReadLine();
				string[] answer = null;
				if (command != null && lineCount.ContainsKey(command) && Array.IndexOf(lines, null) < 0)
					lock (sync) answer = Handle(command, lines);
				if (command == "adimage" && answer != null) {
					// The byte count on a line, then the PNG's bytes.
					wr.WriteLine(adImage.Length);
					wr.Flush();
					stream.Write(adImage);
				} else {
					foreach (string line in answer ?? new[] { "ERROR" })
						wr.WriteLine(line);
					wr.Flush();
				}
				client.Client.Shutdown(SocketShutdown.Send);
				client.ReceiveTimeout = 2000;
				while (stream.Read(new byte[256]) > 0) { } // until the client closes, so unread input can't reset the answer
			} catch (Exception) {
			}
		}
	}

	// The answer's lines ("OK" first), or null for "ERROR". Called under the lock.
	static string[] Handle(string command, string[] a)
	{
		Account acc;
		switch (command) {
		case "adimage":
			return new string[0];
		case "register": // email, name, password
			if (a[0] == "" || Bad(a[1]) || a[2] == "" || byEmail.ContainsKey(a[0]))
				return null;
			acc = new Account { Email = a[0], Name = a[1], Password = a[2], Code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString() };
			byEmail[a[0]] = acc;
			console.WriteLine("activation code for " + a[0] + ": " + acc.Code);
			return new[] { "OK" };
		case "activate": // email, code -> id, session key
			if (!byEmail.TryGetValue(a[0], out acc) || acc.Id != 0 || acc.Code != a[1])
				return null;
			acc.Id = byId.Count + 1;
			byId[acc.Id] = acc;
			return new[] { "OK", acc.Id.ToString(), NewSession(acc) };
		case "login": // email, password -> session key
			if (!byEmail.TryGetValue(a[0], out acc) || acc.Id == 0 || acc.Password != a[1])
				return null;
			return new[] { "OK", NewSession(acc) };
		}
		// the others: player id, session key, ...
		if (!int.TryParse(a[0], out int id) || !byId.TryGetValue(id, out acc) || acc.Session == null || acc.Session != a[1])
			return null;
		switch (command) {
		case "logout":
			acc.Session = null;
			return new[] { "OK" };
		case "getbestcluster":
			return new[] { "OK", "127.0.0.1" };
		case "inviteplayer": // invited id, host address, room id
			if (!int.TryParse(a[2], out int invited) || !byId.TryGetValue(invited, out Account other) || Bad(a[3]) || Bad(a[4]))
				return null;
			other.Invitations.Add(acc.Name + "|" + a[3] + "|" + a[4]);
			return new[] { "OK" };
		case "getonlineinfo": // player level, level, x, y, z
			NumberStyles f = NumberStyles.Float;
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (!int.TryParse(a[2], out int playerLevel) || !int.TryParse(a[3], out int level)
				|| !float.TryParse(a[4], f, inv, out _) || !float.TryParse(a[5], f, inv, out _) || !float.TryParse(a[6], f, inv, out _))
				return null;
			acc.PlayerLevel = playerLevel;
			acc.Level = level;
			acc.Seen = DateTime.UtcNow;
			// seen: the other logged-in players who asked from the same level in the last 30 seconds
			List<string> lines = new List<string> { "OK" };
			foreach (Account p in byId.Values)
				if (p != acc && p.Session != null && p.Level == level && DateTime.UtcNow - p.Seen < TimeSpan.FromSeconds(30))
					lines.Add(p.Id + "|0|" + p.PlayerLevel + "|" + p.Name); // id|head|level|name; the server never learns the head
			lines.Add("END");
			lines.AddRange(acc.Invitations); // name|host address|room id, each given once
			acc.Invitations.Clear();
			lines.Add("END");
			return lines.ToArray();
		}
		return null;
	}

	// empty, or would break the client's '|' split
	static bool Bad(string s)
	{
		return s == "" || s.Contains('|');
	}

	static string NewSession(Account acc)
	{
		acc.Session = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		return acc.Session;
	}

	// A 256x64 RGB PNG: a dark field with a lighter band.
	static byte[] MakePng(int w, int h)
	{
		byte[] raw = new byte[h * (1 + w * 3)]; // each row: filter 0, then RGB
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) {
				bool band = y >= h / 3 && y < h * 2 / 3;
				int i = y * (1 + w * 3) + 1 + x * 3;
				raw[i] = (byte)(band ? 200 : 40);
				raw[i + 1] = (byte)(band ? 60 : 40);
				raw[i + 2] = (byte)(band ? 40 : 48);
			}
		byte[] header = new byte[13];
		BinaryPrimitives.WriteInt32BigEndian(header, w);
		BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
		header[8] = 8; // bit depth
		header[9] = 2; // colour type RGB
		MemoryStream z = new MemoryStream();
		using (ZLibStream zs = new ZLibStream(z, CompressionLevel.SmallestSize))
			zs.Write(raw);
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", z.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] body = new byte[4 + data.Length];
		Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
		data.CopyTo(body, 4);
		byte[] number = new byte[4];
		BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
		s.Write(number);
		s.Write(body);
		uint crc = 0xFFFFFFFF;
		foreach (byte b in body) {
			crc ^= b;
			for (int k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
		}
		BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
		s.Write(number);
	}
}
