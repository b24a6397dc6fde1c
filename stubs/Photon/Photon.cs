// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon): one local client
// and no server. Online it is always the master client and in a room with itself; Instantiate goes
// by Resources name and gives each PhotonView a new ViewID; RPC runs the [PunRPC] method on this
// client's copy, the only one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName { get; set; }
        public int ActorNumber { get; internal set; }
        public bool IsLocal { get; internal set; }
        public bool IsMasterClient { get { return IsLocal; } }
        public ExitGames.Client.Photon.Hashtable CustomProperties { get; } = new ExitGames.Client.Photon.Hashtable();
        public bool SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
        {
            foreach (var kv in propertiesToSet) CustomProperties[kv.Key] = kv.Value;
            // A null value is stored under its key here, while PUN removes a property that is set
            // to null.
            return true;
        }
        public override string ToString() { return "#" + ActorNumber + " '" + NickName + "'"; }
    }
}

namespace Photon.Pun
{
    using Photon.Realtime;

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public static class PhotonNetwork
    {
        static Player local = NewLocal();
        static bool offlineMode;
        static bool connected = true;
        static int nextViewId = 1000;

        static Player NewLocal() { return new Player { ActorNumber = 1, IsLocal = true, NickName = "Player 1" }; }

        public static bool OfflineMode
        {
            get { return offlineMode; }
            set { offlineMode = value; connected = true; }
        }
        public static bool IsConnected { get { return connected; } }
        public static bool InRoom { get { return connected; } }
        public static bool IsMasterClient { get { return connected; } }
        public static string NickName { get { return local.NickName; } set { local.NickName = value; } }
        public static Player LocalPlayer { get { return local; } }
        public static Player MasterClient { get { return connected ? local : null; } }
        public static Player[] PlayerList { get { return connected ? new[] { local } : new Player[0]; } }
        public static bool ConnectUsingSettings() { connected = true; return true; }
        public static void Disconnect() { connected = false; }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("Failed to Load prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true)) view.ViewID = AllocateViewID();
            return go;
        }

        internal static int AllocateViewID() { return nextViewId++; }

        internal static void Reset()
        {
            local = NewLocal();
            offlineMode = false;
            connected = true;
        }
    }

    public class PhotonView : MonoBehaviour
    {
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        [SerializeField] int viewIdField;

        public int ViewID
        {
            get { return viewIdField; }
            set
            {
                if (viewIdField != 0 && views.ContainsKey(viewIdField) && views[viewIdField] == (object)this) views.Remove(viewIdField);
                viewIdField = value;
                if (value != 0) views[value] = this;
            }
        }
        public Player Owner { get { return PhotonNetwork.LocalPlayer; } }
        /// <summary>
        /// Every view counts as this client's here; in PUN, IsMine holds only for views the local
        /// client controls.
        /// </summary>
        public bool IsMine { get { return true; } }
        /// <summary>
        /// Views placed in a scene still report false here, while PUN reports true for them.
        /// </summary>
        public bool IsSceneView { get { return false; } }

        void Awake() { ViewID = viewIdField == 0 ? PhotonNetwork.AllocateViewID() : viewIdField; }
        void OnDestroy() { if (views.ContainsKey(viewIdField) && views[viewIdField] == (object)this) views.Remove(viewIdField); }

        public static PhotonView Find(int viewID)
        {
            PhotonView v;
            return views.TryGetValue(viewID, out v) && v != null ? v : null;
        }
        public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

        /// <summary>Runs the named [PunRPC] method on this object's components, here, the only client.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered) return;
            parameters = parameters ?? new object[0];
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
            {
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(PunRPC), false) && x.GetParameters().Length == parameters.Length);
                    if (m == null) continue;
                    try { m.Invoke(c, parameters); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException, this); }
                    return;
                }
            }
            Debug.LogError("PhotonView with ID " + ViewID + " has no (non-static) method \"" + methodName + "\" marked with the [PunRPC](C#) attribute!");
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

namespace Oculus.Platform
{
    /// <summary>The Oculus platform SDK: nothing here initialises it.</summary>
    public static class Core
    {
        public static bool IsInitialized() { return false; }
    }
}
