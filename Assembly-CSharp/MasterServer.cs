/*
 * Client for a line-based TCP master server that handles accounts, ad images, cluster lookup,
 * invitations and presence. Every blocking call opens a fresh MaterServerRequest connection, which
 * writes the SECRET line first. The method then writes its command and arguments one per line,
 * flushes, and reads a status line where only "OK" counts as success, followed by any payload.
 * Login and ActivateAccount store the session_key that Logout, GetBestCluster, InvitePlayer and
 * GetOnlineInfo send back with PlayerID. Errors are logged and turned into false, null or an empty
 * OnlineInfo, and the Async variants pass the blocking calls to BackgroundWorker.current with a
 * result callback.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Globalization;
using UnityEngine;

public static class MasterServer
{
	public const string SECRET = "<MASTER_SERVER_SECRET>";
	/// <summary>
	/// Uses the MASTER_SERVER_HOST environment variable when it is set, and a fixed fallback
	/// address otherwise.
	/// </summary>
	public static readonly string HOST = Environment.GetEnvironmentVariable("MASTER_SERVER_HOST") ?? "192.168.0.11";
	public const int PORT = 24851;

	/// <summary>
	/// The identity fields live only in memory until SavePrefs; LoadPrefs fills them with -1 and
	/// empty strings when nothing was saved.
	/// </summary>
	private static int _playerID;
	private static string _playerEMail;
	private static string _playerPassword;
	private static string session_key;

	public static bool IsLoggedIn{
		get{ return isLoggedIn; }
	}

	/// <summary>
	/// -1 is the unregistered marker from LoadPrefs, and only ActivateAccount assigns an id from
	/// the server.
	/// </summary>
	public static bool IsRegistered {
		get{ return PlayerID >= 0; }
	}

	public static void LoadPrefs()
	{
		_playerID = PlayerPrefs.GetInt("PlayerID", -1);
		_playerEMail = PlayerPrefs.GetString("PlayerEMail", String.Empty);
		_playerPassword = PlayerPrefs.GetString("PlayerPassword", String.Empty);
	}

	public static void SavePrefs(){
		PlayerPrefs.SetInt("PlayerID", _playerID);
		PlayerPrefs.SetString("PlayerEMail", _playerEMail);
		PlayerPrefs.SetString("PlayerPassword", _playerPassword);
		PlayerPrefs.Save();
	}

	public static int PlayerID{
		get{ return _playerID; }
		set{ _playerID = value; }
	}

	public static string PlayerEMail{
		get{ return _playerEMail; }
		set{ _playerEMail = value; }
	}

	public static string PlayerPassword{
		get{ return _playerPassword; }
		set{ _playerPassword = value; }
	}

	/// <summary>
	/// The email and profile name are kept, and the profile is saved under the current PlayerID,
	/// whether or not the answer is OK. The password is kept only on OK with savePassword, and the
	/// reply carries no id.
	/// </summary>
	public static bool RegisterAccount(string email, string name, string password, bool savePassword){
		try{
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("register");
			server.Writer.WriteLine(email);
			server.Writer.WriteLine(name);
			server.Writer.WriteLine(password);
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			server.Close();
			PlayerEMail = email;
			PlayerProfile.current.name = name;
			PlayerProfile.current.SaveProfile(_playerID);
			if(ok && savePassword){
				PlayerPassword = password;
			}
			return ok;
		}catch(Exception ex){
			Debug.LogError (ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Sends the stored PlayerEMail, so it has to be set beforehand. On OK two more lines follow,
	/// the player id and a session key; a non-numeric id throws, and the catch turns that into
	/// false.
	/// </summary>
	public static bool ActivateAccount(string authcode){
		try{
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("activate");
			server.Writer.WriteLine(PlayerEMail);
			server.Writer.WriteLine(authcode);
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			if (ok) {
				Debug.LogError ("ActivateAccount: OK");
				PlayerID = int.Parse (server.Reader.ReadLine ());
				session_key = server.Reader.ReadLine ();
			} else {
				Debug.LogError ("ActivateAccount: ERROR");
			}
			server.Close();
			return ok;
		}catch(Exception ex){
			Debug.LogError (ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Stores the session key and sets IsLoggedIn from the answer; PlayerID is left alone, so later
	/// calls send whatever it already holds.
	/// </summary>
	public static bool Login(string email, string password, bool savePassword){
		try{
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("login");
			server.Writer.WriteLine(email);
			server.Writer.WriteLine(password);
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			if(ok) {
				session_key = server.Reader.ReadLine();
			}
			server.Close();
			isLoggedIn = ok;
			PlayerEMail = email;
			if(ok && savePassword){
				PlayerPassword = password;
			}
			return ok;
		}catch(Exception ex){
			isLoggedIn = false;
			Debug.LogError (ex.Message);
			return false;
		}
	}
	/// <summary>
	/// This is a static field initializer, so it reads false before any call even though it is
	/// declared after Login.
	/// </summary>
	private static bool isLoggedIn = false;

	public static bool Logout(){
		try{
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("logout");
			server.Writer.WriteLine(PlayerID.ToString());
			server.Writer.WriteLine(session_key);
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			server.Close();
			// Cleared even when the answer is not OK, and the catch clears it as well.
			isLoggedIn = false;
			return ok;
		}catch(Exception ex){
			isLoggedIn = false;
			Debug.LogError (ex.Message);
			return false;
		}
	}

	public static Sprite GetAdImage(){
		try{
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("adimage");
			server.Writer.Flush();
			// The size line is read from the stream itself: a reader would buffer the image bytes behind it.
			string sizeLine = "";
			for (int b = server.Reader.BaseStream.ReadByte(); b >= 0 && b != '\n'; b = server.Reader.BaseStream.ReadByte())
				sizeLine += (char)b;
			int bytesize = int.Parse(sizeLine);
			byte[] bytes = new byte[bytesize];
			// ReadExactly throws if the connection ends before bytesize bytes arrive, and that
			// lands in the catch.
			server.Reader.BaseStream.ReadExactly(bytes, 0, bytesize);
			server.Close();
			// LoadImage resizes the texture to the decoded image, and the sprite then takes a
			// fixed 256×64 rect from it.
			Texture2D t = new Texture2D(256, 64);
			t.LoadImage(bytes);
			Sprite sp = Sprite.Create(t, new Rect(0, 0, 256, 64), new Vector2(0.5f, 0.5f));
			return sp;
		}catch(Exception ex){
			Debug.LogError (ex.Message);
			return null;// no network connection / access blocked because no ad server
		}
	}

	public static string GetBestCluster(){
		try{
			string address = null;
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("getbestcluster");
			server.Writer.WriteLine(PlayerID.ToString());
			server.Writer.WriteLine(session_key);
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			if(ok) {
				address = server.Reader.ReadLine();
			}
			server.Close();
			return address;
		}catch(Exception ex){
			// A failure here also clears IsLoggedIn, as in InvitePlayer, while a non-OK answer
			// just returns null.
			isLoggedIn = false;
			Debug.LogError (ex.Message);
			return null;
		}
	}

	public static bool InvitePlayer(int invitedPlayerID, string hostAddress, string roomID){
		try{
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("inviteplayer");
			server.Writer.WriteLine(PlayerID.ToString());
			server.Writer.WriteLine(session_key);
			server.Writer.WriteLine(invitedPlayerID.ToString());
			server.Writer.WriteLine(hostAddress);
			server.Writer.WriteLine(roomID);
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			server.Close();
			return ok;
		}catch(Exception ex){
			isLoggedIn = false;
			Debug.LogError (ex.Message);
			return false;
		}
	}

	public static OnlineInfo GetOnlineInfo(int playerLevel, int level, Vector3 position){
		try{
			OnlineInfo info = new OnlineInfo();
			using MaterServerRequest server = new MaterServerRequest();
			server.Writer.WriteLine("getonlineinfo");
			server.Writer.WriteLine(PlayerID.ToString());
			server.Writer.WriteLine(session_key);
			server.Writer.WriteLine(playerLevel.ToString());
			server.Writer.WriteLine(level.ToString());
			// Invariant culture keeps '.' as the decimal separator on any device locale, so 12.5
			// is never sent as "12,5".
			server.Writer.WriteLine(position.x.ToString(CultureInfo.InvariantCulture));
			server.Writer.WriteLine(position.y.ToString(CultureInfo.InvariantCulture));
			server.Writer.WriteLine(position.z.ToString(CultureInfo.InvariantCulture));
			server.Writer.Flush();
			bool ok = server.Reader.ReadLine() == "OK";
			if (ok) {
				// Player lines "id|head|level|name" come until END, then invitation lines
				// "name|host|room" until END. If the connection closes, ReadLine returns null and
				// Split throws, so a cut reply yields an empty OnlineInfo rather than a partial
				// one.
				string line = server.Reader.ReadLine ();
				while (line != "END") {
					var fields = line.Split ('|');
					NetworkPlayerInfo player = new NetworkPlayerInfo ();
					player.id = int.Parse (fields [0]);
					player.head = int.Parse (fields [1]);
					player.level = int.Parse (fields [2]);
					player.name = fields [3];
					info.Players.Add (player);
					line = server.Reader.ReadLine ();
				}
				line = server.Reader.ReadLine ();
				while (line != "END") {
					MultiplayerInvitation invitation = new MultiplayerInvitation ();
					var fields = line.Split ('|');
					invitation.name = fields [0];
					invitation.hostAddress = fields [1];
					invitation.roomID = fields [2];
					info.Invitations.Add (invitation);
					line = server.Reader.ReadLine ();
				}
			}
			server.Close();
			return info;
		}catch(Exception ex){
			Debug.LogError (ex.Message);
			return new OnlineInfo();
		}
	}

	// non-blocking variants

	public static void RegisterAccountAsync(string email, string name, string password, bool savePassword, Action<bool> callback){
		// Each wrapper captures its arguments in a lambda for BackgroundWorker.current.Run and
		// passes the callback through, typed by the blocking call's result.
		BackgroundWorker.current.Run (() => RegisterAccount (email, name, password, savePassword), callback);
	}

	public static void ActivateAccountAsync(string authcode, Action<bool> callback){
		BackgroundWorker.current.Run (() => ActivateAccount (authcode), callback);
	}

	public static void LoginAsync(string email, string password, bool savePassword, Action<bool> callback){
		BackgroundWorker.current.Run (() => Login(email, password, savePassword), callback);
	}

	public static void LogoutAsync(Action<bool> callback){
		BackgroundWorker.current.Run (() => Logout (), callback);
	}

	public static void GetAdImageAsync(Action<Sprite> callback){
		BackgroundWorker.current.Run (() => GetAdImage (), callback);
	}

	public static void GetBestClusterAsync(Action<string> callback){
		BackgroundWorker.current.Run (() => GetBestCluster (), callback);
	}
		
	public static void InvitePlayerAsync(int invitedPlayerID, string hostAddress, string roomID, Action<bool> callback){
		BackgroundWorker.current.Run (() => InvitePlayer (invitedPlayerID, hostAddress, roomID), callback);
	}

	public static void GetOnlineInfoAsync(int playerLevel, int level, Vector3 position, Action<OnlineInfo> callback){
		BackgroundWorker.current.Run(() => GetOnlineInfo(playerLevel, level, position), callback);
	}

}

public class NetworkPlayerInfo{
	public int id;
	public int head;
	public int level;
	public string name;
}

public class MultiplayerInvitation{
	public string name;
	public string hostAddress;
	public string roomID;
}

public class OnlineInfo{
	/// <summary>
	/// The lists start empty, so Players and Invitations can be iterated even after a failed
	/// request.
	/// </summary>
	private System.Collections.Generic.List<NetworkPlayerInfo> players = new System.Collections.Generic.List<NetworkPlayerInfo>();
	private System.Collections.Generic.List<MultiplayerInvitation> invitations = new System.Collections.Generic.List<MultiplayerInvitation>();

	public System.Collections.Generic.List<NetworkPlayerInfo> Players{
		get{ return players; }
	}

	public System.Collections.Generic.List<MultiplayerInvitation> Invitations{
		get{ return invitations; }
	}
}

/// <summary>
/// Opens one TCP connection per request, and Writer and Reader share its NetworkStream.
/// </summary>
public class MaterServerRequest : IDisposable
{
	private TcpClient tcp;
	private NetworkStream stream;
	private StreamWriter wr;
	private StreamReader rd;

	public MaterServerRequest(){
		tcp = new TcpClient ();
		// The timeouts are in milliseconds: a send or receive stalled for 2 s throws, and each
		// MasterServer method catches that.
		tcp.ReceiveTimeout = 2000;
		tcp.SendTimeout = 2000;
		tcp.Connect (MasterServer.HOST, MasterServer.PORT);
		stream = tcp.GetStream ();
		wr = new StreamWriter (stream);
		rd = new StreamReader (stream);
		// Not flushed here; the secret goes out together with the command when the caller flushes.
		wr.WriteLine(MasterServer.SECRET);
	}

	public StreamWriter Writer{
		get{ return wr; }
	}

	public StreamReader Reader{
		get{ return rd; }
	}

	/// <summary>
	/// Exceptions are swallowed so Close can run twice: once explicitly and again from Dispose at
	/// the end of the using scope.
	/// </summary>
	public void Close(){
		try{
			tcp.Close();
			stream.Close();
			stream.Dispose();
		}catch{
		}
	}

	public void Dispose(){
		Close ();
	}
}
