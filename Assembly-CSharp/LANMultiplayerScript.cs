/*
 * Runs LAN play. Unity's NetworkDiscovery lists hosts by broadcast, and a hand-written TCP
 * protocol syncs players, zombies, hits and shared XP. The host runs an accept thread plus one
 * thread per client; each client runs one thread that sends its own state and reads everyone
 * else's back in a lock-step round trip. Worker threads write only plain data in NetworkScript and
 * flags such as requireMultiplayerEnd. UpdateMpUI turns those flags and XP changes into UI and
 * profile updates. The stream carries no tags, so both ends must read and write fields in exactly
 * the same order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class LANMultiplayerScript : NetworkDiscovery {

    public const int PORT = 24852;
    public const int MAXCLIENTS = 3;
    /// <summary>
    /// SECRET is the first int a joining client sends; the host answers any other value with code
    /// 400.
    /// </summary>
    public const int SECRET = 12345;

    public Text label_online;
    public GameObject list_availableSessions;
    public GameObject list_item_prefab;
    public GameObject panel_lobby;
    public GameObject panel_host;
    public GameObject panel_client;

    /// <summary>
    /// Maps each discovered host address to the seconds since its last broadcast; UpdateMpUI drops
    /// entries older than 10 seconds.
    /// </summary>
    private Dictionary<string, float> knownIPs = new Dictionary<string, float>();
    /// <summary>
    /// Holds the list button for each address in knownIPs, under the same key, so both are removed
    /// together.
    /// </summary>
    private Dictionary<string, GameObject> knownIPButtons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Slot i is taken by the client with player index i + 1, because index 0 is the host.
    /// </summary>
    private bool[] clientsConnected = new bool[MAXCLIENTS];
    /// <summary>
    /// Holds the part of SharedXP already credited to the local profile; UpdateMpUI adds only the
    /// difference.
    /// </summary>
    private static int lastSharedXP = 0;

    public static bool IsMultiplayer = false;
    /// <summary>
    /// Holds the highest XP total either side has reported. It is merged with Mathf.Max, so during
    /// a session it only rises, until it is reset on start or join.
    /// </summary>
    public static int SharedXP = 0;
    // The main thread adds kills' XP while each server thread merges what its client sends.
    public static readonly object SharedXPLock = new object();

    private TcpListener listener;
    /// <summary>
    /// Set by the client thread on failure, so UpdateMpUI can do the cleanup that touches Unity
    /// objects.
    /// </summary>
    private bool requireMultiplayerEnd = false;
    /// <summary>
    /// Loop condition of the accept thread and of every server client thread; clearing it ends them
    /// after their current step.
    /// </summary>
    private bool serverListening = false;
    /// <summary>
    /// Loop condition of the client thread, and part of IsMultiplayer.
    /// </summary>
    private bool clientConnected = false;

    // Use this for initialization
    void Start() {
        // Discovery only sees peers whose key and versions match these values. broadcastData
        // carries the player name, which appears in other players' session lists.
        broadcastKey = 66601;
        broadcastSubVersion = 1;
        broadcastVersion = 1;
        broadcastData = PlayerProfile.current.name;

        if (Initialize()) {
            StartAsClient();
            Debug.Log("StartAsClient");
        }
        else {
            Debug.Log("NET INIT FAILED!");
        }
    }

    /// <summary>
    /// Returns to the lobby: it reopens discovery in listening mode and disables every player data
    /// entry and network player object, so nothing stale stays visible.
    /// </summary>
    public void OnMultiplayerEnd() {
        Initialize();
        StartAsClient();
        panel_host.SetActive(false);
        panel_client.SetActive(false);
        panel_lobby.SetActive(true);

        foreach (NetworkPlayerData data in NetworkScript.current.playerData)
            data.enabled = false;
        foreach (NetworkPlayerScript player in NetworkScript.current.networkPlayers)
            player.gameObject.SetActive(false);
    }

    public override void OnReceivedBroadcast(string fromAddress, string data) {
        Debug.Log("Broadcast: " + fromAddress);

        base.OnReceivedBroadcast(fromAddress, data);

        // The first broadcast from an address creates a list button; later broadcasts only reset
        // its age to 0, so it stays listed.
        if (!knownIPs.ContainsKey(fromAddress)) {
            GameObject go = Instantiate(list_item_prefab, list_availableSessions.transform);
            go.transform.Find("PlayerName").GetComponent<Text>().text = data;

            go.GetComponentInChildren<Button>(true).onClick.AddListener(() => {
                JoinMultiplayer(fromAddress.Split(':').Last());
            });

            knownIPs.Add(fromAddress, 0);
            knownIPButtons.Add(fromAddress, go);
        }
        else {
            knownIPs[fromAddress] = 0;
        }
    }
    public void UpdateMpUI() {

        // Iterates over a copied key list because entries are removed or changed inside the loop,
        // which would break enumeration of the dictionary itself.
        foreach (string key in knownIPs.Keys.ToList()) {
            // Each call adds the frame time, so a host not heard for more than 10 seconds is
            // removed along with its button.
            if (knownIPs[key] > 10) {
                knownIPs.Remove(key);
                Destroy(knownIPButtons[key]);
                knownIPButtons.Remove(key);
            }
            else knownIPs[key] += Time.deltaTime;
        }

        IsMultiplayer = clientConnected || serverListening;

        // Online status text is shown only in the pro version.
        if (!PlayerProfileScript.PRO_VERSION) {
            label_online.text = string.Empty;
        }
        else if (IsMultiplayer) {
            label_online.text = Localizer.label_connected;
        }
        else {
            if (knownIPs.Count > 0) {
                label_online.text = string.Format(Localizer.label_gamesavailable, knownIPs.Count);
            }
            else {
                label_online.text = string.Empty;
            }
        }

        // Handled here rather than in the client thread, because OnMultiplayerEnd and ShowAlert
        // touch Unity objects.
        if (requireMultiplayerEnd) {
            requireMultiplayerEnd = false;
            OnMultiplayerEnd();
            GuiScript.current.ShowAlert(Localizer.label_connectionlost);
        }
        // Credits only new shared XP. With lastSharedXP 100 and SharedXP 150, the profile gets
        // AddXP(50) and lastSharedXP becomes 150.
        if(SharedXP > lastSharedXP) {
            int xpGains = SharedXP - lastSharedXP;
            if(PlayerProfile.current.AddXP(xpGains)) {
                GuiScript.current.ShowAlert("LEVEL UP!");
            }
            lastSharedXP = SharedXP;
        }
    }

    public void RefreshList() {
        // Clearing both maps lets the next broadcast from each host add a fresh button. The old
        // buttons are destroyed after 0.2 seconds.
        knownIPs.Clear();
        knownIPButtons.Clear();
        foreach (Transform t in list_availableSessions.transform)
            Destroy(t.gameObject, 0.2f);
    }

    public void StartMultiplayer() {
        // Starting a session resets both XP counters, so XP from earlier sessions is not credited
        // again.
        lastSharedXP = 0;
        SharedXP = 0;
        GuiScript.current.audio_click.Play();

        // Errors from StopBroadcast are ignored. The host then starts discovery as server so that
        // clients can find it.
        try { StopBroadcast(); } catch { }

        StartAsServer();

        panel_host.SetActive(true);
        panel_lobby.SetActive(false);
        panel_client.SetActive(false);

        // The accept loop blocks on AcceptTcpClient, so it runs on its own thread.
        Thread serverThread = new Thread(() => this.serverThread());
        serverThread.Start();
    }

    public void StopMultiplayer() {
        GuiScript.current.audio_click.Play();

        // Clearing the flag ends the server loops. Stopping the listener makes a blocked
        // AcceptTcpClient throw, so the accept loop wakes and sees the flag.
        serverListening = false;
        if (listener != null) listener.Stop();

        try { StopBroadcast(); } catch { }
        OnMultiplayerEnd();
    }

    void serverThread() {

        // Listens on every local address at PORT, with 2-second socket timeouts.
        listener = new TcpListener(new IPEndPoint(IPAddress.Any, PORT));
        listener.Server.ReceiveTimeout = 2000;
        listener.Server.SendTimeout = 2000;
        listener.Start();

        // The host always plays as player index 0.
        NetworkScript.current.playerNetworkIndex = 0;
        NetworkScript.current.networkEnabled = true;
        serverListening = true;

        while (serverListening) {
            TcpClient client = null;
            try {

                // Handshake: the client sends SECRET. The host answers 400 for a wrong value, 404
                // when all slots are full, or 200 followed by the player index and the current
                // SharedXP. Each accepted socket gets 3-second timeouts.
                client = listener.AcceptTcpClient();
                client.ReceiveTimeout = 3000;
                client.SendTimeout = 3000;

                NetworkStream stream = client.GetStream();

                BigEndianStreamReader reader = new BigEndianStreamReader(stream);
                BigEndianStreamWriter writer = new BigEndianStreamWriter(stream);

                int secret = reader.ReadInt32();

                if (secret != SECRET) {
                    writer.Write(400);
                    writer.Flush();
                    client.Close();
                    continue;
                }

                // Takes the lowest free slot. For example, with slots 0 and 2 taken, index is 1
                // and the client becomes player 2.
                int index = -1;
                for (int i = 0; i < MAXCLIENTS; i++) {
                    if (!clientsConnected[i]) {
                        index = i;
                        break;
                    }
                }

                if (index < 0) {
                    writer.Write(404);
                    writer.Flush();
                    client.Close();
                }
                else {
                    clientsConnected[index] = true;
                    writer.Write(200);
                    // Sent as index + 1 because player index 0 belongs to the host.
                    writer.Write(index + 1);
                    writer.Write(SharedXP);
                    writer.Flush();
                    

                    // client and index are declared inside the loop, so each thread's lambda
                    // captures its own pair.
                    Thread clientThread = new Thread(() => serverClientThread(client, index));
                    clientThread.Start();
                }
            }
            catch (Exception e) {
                // A handshake failure closes only that connection; the loop keeps accepting.
                if (client != null) client.Close();
                Debug.LogError(e.Message);
            }
        }
        // Once the accept loop ends, network play is turned off and every player entry is
        // disabled.
        NetworkScript.current.networkEnabled = false;

        foreach (NetworkPlayerData data in NetworkScript.current.playerData)
            data.enabled = false;
    }

    /// <summary>
    /// Serves one client in a lock-step loop: it reads the client's whole frame, merges it, then
    /// writes the reply. The reads here must match the writes in clientThread, and the writes must
    /// match its reads, or both sides lose sync.
    /// </summary>
    void serverClientThread(TcpClient client, int index) {

        int playerIndex = index + 1;

        try {
            bool connected = true;
            NetworkStream stream = client.GetStream();

            BigEndianStreamReader reader = new BigEndianStreamReader(stream);
            BigEndianStreamWriter writer = new BigEndianStreamWriter(stream);

            while (connected && serverListening) {

                Debug.Log("LOOP_START");

                NetworkPlayerData data = NetworkScript.current.playerData[playerIndex];
                // The entry is marked enabled on every frame received, so the other players'
                // replies include this client.
                data.enabled = true;
                // Player record: level, gender, head, body, weapon, position, targetID and
                // targetPosition, which is twelve 4-byte values or 48 bytes.
                data.level = reader.ReadInt32();
                data.gender = (CharacterGender)reader.ReadInt32();
                data.headType = reader.ReadInt32();
                data.bodyType = reader.ReadInt32();
                data.weaponType = reader.ReadInt32();
                data.position.x = reader.ReadSingle();
                data.position.y = reader.ReadSingle();
                data.position.z = reader.ReadSingle();
                data.targetID = reader.ReadInt32();
                data.targetPosition.x = reader.ReadSingle();
                data.targetPosition.y = reader.ReadSingle();
                data.targetPosition.z = reader.ReadSingle();

                // The zombie map is replaced whole under its lock, because other client threads
                // read it when sending it on.
                lock (data.zombies) {
                    data.zombies.Clear();
                    int zombieCount = reader.ReadInt32();
                    // Each zombie is eleven 4-byte values, or 44 bytes. A repeated id makes Add
                    // throw, which drops the connection through the catch below.
                    for (int i = 0; i < zombieCount; i++) {
                        NetworkZombieData zombie = new NetworkZombieData();
                        zombie.id = reader.ReadInt32();
                        zombie.zombieType = reader.ReadInt32();
                        zombie.level = reader.ReadInt32();
                        zombie.health = reader.ReadSingle();
                        zombie.position.x = reader.ReadSingle();
                        zombie.position.y = reader.ReadSingle();
                        zombie.position.z = reader.ReadSingle();
                        zombie.targetID = reader.ReadInt32();
                        zombie.targetPosition.x = reader.ReadSingle();
                        zombie.targetPosition.y = reader.ReadSingle();
                        zombie.targetPosition.z = reader.ReadSingle();
                        data.zombies.Add(zombie.id, zombie);
                    }
                }

                // These are hits this client dealt. Each is 20 bytes: owner, zombie, damage and
                // two bools sent as ints.
                int incomingZombieHits = reader.ReadInt32();
                for (int i = 0; i < incomingZombieHits; i++) {
                    NetworkZombieHit zombieHit = new NetworkZombieHit();
                    zombieHit.ownerID = reader.ReadInt32();
                    zombieHit.zombieID = reader.ReadInt32();
                    zombieHit.damage = reader.ReadSingle();
                    zombieHit.numb = reader.ReadBoolean();
                    zombieHit.critical = reader.ReadBoolean();

                    // Hits with an owner index out of range are skipped only after all their
                    // fields are read, so the stream stays aligned.
                    if (zombieHit.ownerID < 0 || zombieHit.ownerID >= NetworkScript.current.playerData.Count())
                        continue;

                    // Each hit is handed to the player entry at the index given by ownerID.
                    NetworkScript.current.playerData[zombieHit.ownerID].AddIncomingHit(zombieHit);
                    Debug.Log("INC_ZDAMAGE: " + zombieHit.ownerID);
                }

                // XP is merged by maximum: with SharedXP 300, a client value of 250 changes
                // nothing, while 320 raises it to 320.
                int clientXP = reader.ReadInt32();
                lock (SharedXPLock) SharedXP = Mathf.Max(SharedXP, clientXP);
                NetworkScript.current.UpdateRequired();

                // The reply holds the merged XP, then the hits queued for this client, then one
                // block for each other player.
                writer.Write(SharedXP);

                if(data.zombieHitsIn.Count > 0) {
                    // The queue is written and cleared inside one lock, so the count sent matches
                    // the entries that follow.
                    lock (data.zombieHitsIn) {
                        writer.Write(data.zombieHitsIn.Count);
                        foreach (var hit in data.zombieHitsIn) {
                            writer.Write(hit.ownerID);
                            writer.Write(hit.zombieID);
                            writer.Write(hit.damage);
                            writer.Write(hit.numb);
                            writer.Write(hit.critical);
                        }
                        data.zombieHitsIn.Clear();
                    }
                }
                else {
                    writer.Write(0);
                }

                
                
                writer.Flush();

                // For each slot other than this client's, a bool says whether it is active. Only
                // active slots are followed by their player record and zombie list.
                for (int pI = 0; pI < NetworkScript.MAXPLAYERS; pI++) {
                    if (pI != playerIndex) {
                        data = NetworkScript.current.playerData[pI];
                        writer.Write(data.enabled);
                        if (data.enabled) {
                            writer.Write(data.level);
                            writer.Write((int)data.gender);
                            writer.Write(data.headType);
                            writer.Write(data.bodyType);
                            writer.Write(data.weaponType);
                            writer.Write(data.position.x);
                            writer.Write(data.position.y);
                            writer.Write(data.position.z);
                            writer.Write(data.targetID);
                            writer.Write(data.targetPosition.x);
                            writer.Write(data.targetPosition.y);
                            writer.Write(data.targetPosition.z);

                            writer.Flush();

                            lock (data.zombies) {
                                writer.Write(data.zombies.Count);
                                foreach(NetworkZombieData zombie in data.zombies.Values) {
                                    writer.Write(zombie.id);
                                    writer.Write(zombie.zombieType);
                                    writer.Write(zombie.level);
                                    writer.Write(zombie.health);
                                    writer.Write(zombie.position.x);
                                    writer.Write(zombie.position.y);
                                    writer.Write(zombie.position.z);
                                    writer.Write(zombie.targetID);
                                    writer.Write(zombie.targetPosition.x);
                                    writer.Write(zombie.targetPosition.y);
                                    writer.Write(zombie.targetPosition.z);
                                }
                            }
                        }
                        
                        writer.Flush();
                    }
                }
                
                Debug.Log("LOOP_END");
            }

            // Normal exit after serverListening is cleared: the slot is freed for a new client.
            NetworkScript.current.playerData[playerIndex].enabled = false;
            clientsConnected[index] = false;
            client.Close();
        }
        catch(Exception e) {
            // On any read or write error, including a 3-second timeout, the client's entry is
            // disabled, NetworkScript is told to update and the slot is freed.
            NetworkScript.current.playerData[playerIndex].enabled = false;
            NetworkScript.current.UpdateRequired();
            clientsConnected[index] = false;
            client.Close();
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Hides the lobby at once and connects in a coroutine.
    /// </summary>
    public void JoinMultiplayer(string address) {
        panel_lobby.SetActive(false);
        StartCoroutine(joinMultiplayer(address));
    }

    public System.Collections.IEnumerator joinMultiplayer(string address) {

        yield return new WaitForSeconds(0.1f);

        // Joining resets both XP counters before the host's value arrives.
        lastSharedXP = 0;
        SharedXP = 0;
        GuiScript.current.audio_click.Play();

        try { StopBroadcast(); } catch { }

        Debug.Log("JOIN: " + address);

        try {
            TcpClient client = new TcpClient();
            // Connects to PORT, then sends SECRET and reads the host's reply code as described in
            // serverThread.
            client.Connect(address, PORT);
            client.ReceiveTimeout = 3000;
            client.SendTimeout = 3000;

            NetworkStream stream = client.GetStream();

            BigEndianStreamReader reader = new BigEndianStreamReader(stream);
            BigEndianStreamWriter writer = new BigEndianStreamWriter(stream);

            writer.Write(SECRET);
            writer.Flush();

            int joinResult = reader.ReadInt32();

            if(joinResult == 200) {
                Debug.Log("JOIN_ACCEPTED");
                int playerIndex = reader.ReadInt32();
                // lastSharedXP is set equal to the host's XP, so XP earned before joining is not
                // credited to this profile.
                SharedXP = reader.ReadInt32();
                lastSharedXP = SharedXP;
                Debug.Log("PLAYER_INDEX: " + playerIndex);

                // Our zombies were spawned under index 0, which is the host's: the host's come over.
                foreach (var zombie in GameScript.currentLevelZombies.Values)
                    Destroy(zombie.gameObject);
                GameScript.currentLevelZombies.Clear();

                // From here on, the connection is used only by the client thread.
                Thread clientThread = new Thread(() => this.clientThread(client, playerIndex));
                clientThread.Start();

                panel_host.SetActive(false);
                panel_lobby.SetActive(false);
                panel_client.SetActive(true);
            }
            else {
                // A 400 or 404 from the host ends the join here and returns to the lobby.
                Debug.Log("JOIN_DENIED: " + joinResult);
                client.Close();
                OnMultiplayerEnd();
            }
        }
        catch(Exception e) {
            Debug.LogError(e.Message);
            OnMultiplayerEnd();
        }
    }

    /// <summary>
    /// Client side of the lock-step loop: it writes this player's frame, then reads the host's
    /// reply, matching serverClientThread field for field. Each round trip ends with UpdateRequired
    /// so NetworkScript picks up the new remote state.
    /// </summary>
    void clientThread(TcpClient client, int playerIndex) {
        try {
            Debug.Log("CLIENT_THREAD_START");
            clientConnected = true;
            NetworkStream stream = client.GetStream();

            BigEndianStreamReader reader = new BigEndianStreamReader(stream);
            BigEndianStreamWriter writer = new BigEndianStreamWriter(stream);

            // The index is the one assigned by the host, from 1 to MAXCLIENTS.
            NetworkScript.current.playerNetworkIndex = playerIndex;
            NetworkScript.current.networkEnabled = true;

            while (clientConnected) {

                NetworkPlayerData data = NetworkScript.current.playerData[playerIndex];

                // This is the same 48-byte player record, followed by 44-byte zombie entries, that
                // the host reads.
                writer.Write(data.level);
                writer.Write((int)data.gender);
                writer.Write(data.headType);
                writer.Write(data.bodyType);
                writer.Write(data.weaponType);
                writer.Write(data.position.x);
                writer.Write(data.position.y);
                writer.Write(data.position.z);
                writer.Write(data.targetID);
                writer.Write(data.targetPosition.x);
                writer.Write(data.targetPosition.y);
                writer.Write(data.targetPosition.z);

                lock (data.zombies) {
                    writer.Write(data.zombies.Count);
                    foreach (NetworkZombieData zombie in data.zombies.Values) {
                        writer.Write(zombie.id);
                        writer.Write(zombie.zombieType);
                        writer.Write(zombie.level);
                        writer.Write(zombie.health);
                        writer.Write(zombie.position.x);
                        writer.Write(zombie.position.y);
                        writer.Write(zombie.position.z);
                        writer.Write(zombie.targetID);
                        writer.Write(zombie.targetPosition.x);
                        writer.Write(zombie.targetPosition.y);
                        writer.Write(zombie.targetPosition.z);
                    }
                }

                // Outgoing hits are sent and then cleared; the host routes each one by its
                // ownerID.
                if (data.zombieHitsOut.Count > 0) {
                    lock (data.zombieHitsOut) {
                        writer.Write(data.zombieHitsOut.Count);
                        foreach (var hit in data.zombieHitsOut) {
                            writer.Write(hit.ownerID);
                            writer.Write(hit.zombieID);
                            writer.Write(hit.damage);
                            writer.Write(hit.numb);
                            writer.Write(hit.critical);
                        }
                        data.zombieHitsOut.Clear();
                    }
                }
                else {
                    writer.Write(0);
                }

                // The local XP is sent last, and the host replies with the merged value.
                writer.Write(SharedXP);

                writer.Flush();

                int hostXP = reader.ReadInt32();
                // The host's value is merged by maximum, so SharedXP never drops here.
                lock (SharedXPLock) SharedXP = Mathf.Max(SharedXP, hostXP);
                int zombieHitCount = reader.ReadInt32();
                if (zombieHitCount > 0) {
                    // Hits from the host are appended to zombieHitsIn under its lock.
                    lock (data.zombieHitsIn) {
                        for (int i = 0; i < zombieHitCount; i++) {
                            NetworkZombieHit zombieHit = new NetworkZombieHit();
                            zombieHit.ownerID = reader.ReadInt32();
                            zombieHit.zombieID = reader.ReadInt32();
                            zombieHit.damage = reader.ReadSingle();
                            zombieHit.numb = reader.ReadBoolean();
                            zombieHit.critical = reader.ReadBoolean();

                            data.zombieHitsIn.Add(zombieHit);
                            Debug.Log("INC_ZDAMAGE: " + zombieHit.damage);
                        }
                    }
                }

                // Reads one block for each slot except its own, matching the host, which skips
                // this client's index.
                for (int i = 0; i < NetworkScript.MAXPLAYERS; i++) {
                    if (i != playerIndex) {
                        data = NetworkScript.current.playerData[i];
                        data.enabled = reader.ReadBoolean();
                        if (data.enabled) {
                            data.level = reader.ReadInt32();
                            data.gender = (CharacterGender)reader.ReadInt32();
                            data.headType = reader.ReadInt32();
                            data.bodyType = reader.ReadInt32();
                            data.weaponType = reader.ReadInt32();
                            data.position.x = reader.ReadSingle();
                            data.position.y = reader.ReadSingle();
                            data.position.z = reader.ReadSingle();
                            data.targetID = reader.ReadInt32();
                            data.targetPosition.x = reader.ReadSingle();
                            data.targetPosition.y = reader.ReadSingle();
                            data.targetPosition.z = reader.ReadSingle();

                            lock (data.zombies) {
                                data.zombies.Clear();
                                int zombieCount = reader.ReadInt32();
                                for (int j = 0; j < zombieCount; j++) {
                                    NetworkZombieData zombie = new NetworkZombieData();
                                    zombie.id = reader.ReadInt32();
                                    zombie.zombieType = reader.ReadInt32();
                                    zombie.level = reader.ReadInt32();
                                    zombie.health = reader.ReadSingle();
                                    zombie.position.x = reader.ReadSingle();
                                    zombie.position.y = reader.ReadSingle();
                                    zombie.position.z = reader.ReadSingle();
                                    zombie.targetID = reader.ReadInt32();
                                    zombie.targetPosition.x = reader.ReadSingle();
                                    zombie.targetPosition.y = reader.ReadSingle();
                                    zombie.targetPosition.z = reader.ReadSingle();
                                    data.zombies.Add(zombie.id, zombie);
                                }
                            }
                        }    
                    }
                }
                NetworkScript.current.UpdateRequired();
            }

            // Normal exit after LeaveMultiplayer or OnDestroy clears clientConnected.
            NetworkScript.current.networkEnabled = false;
            foreach (var data in NetworkScript.current.playerData)
                data.enabled = false;

            client.Close();
        }
        catch (Exception e) {
            Debug.LogError(e.Message);

            // Errors, including a host silent for 3 seconds, set requireMultiplayerEnd, so
            // UpdateMpUI returns to the lobby and shows the alert.
            clientConnected = false;
            requireMultiplayerEnd = true;
            client.Close();
        }
    }

    public void LeaveMultiplayer() {
        GuiScript.current.audio_click.Play();

        // The client thread ends after its current round trip.
        clientConnected = false;

        try { StopBroadcast(); } catch { }
        OnMultiplayerEnd();
    }

    /// <summary>
    /// Counts taken host slots, from 0 to MAXCLIENTS.
    /// </summary>
    int clientsConnectedCount() {
        int count = 0;
        foreach (bool value in clientsConnected)
            if (value) count++;

        return count;
    }

    /// <summary>
    /// Clears both loop flags and stops the listener, so the background threads finish once this
    /// object is gone.
    /// </summary>
    void OnDestroy() { 
        clientConnected = false;
        serverListening = false;
        if (listener != null) listener.Stop();
    }
}
