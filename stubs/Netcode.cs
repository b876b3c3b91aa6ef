//Stand-in for Netcode for GameObjects, which is not rebuilt: this process is the host,
//server and client at once, so each RPC is a direct call and the host owns every object.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute
    {
    }

    public class ClientRpcAttribute : Attribute
    {
    }

    public class NetworkObject : MonoBehaviour
    {
        public void SpawnAsPlayerObject(ulong clientId)
        {
            NetworkManager.Singleton.SpawnManager.localPlayerObject = this;
        }
    }

    public class NetworkSpawnManager
    {
        internal NetworkObject localPlayerObject;

        public NetworkObject GetLocalPlayerObject() => localPlayerObject;
    }

    public class NetworkManager
    {
        public static NetworkManager Singleton = new NetworkManager();
        public NetworkSpawnManager SpawnManager = new NetworkSpawnManager();
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Always true here; Netcode gives true only on a running server.
        /// </summary>
        public bool IsServer => true;
        public bool IsOwner => true;
        public ulong OwnerClientId => 0;
        public NetworkManager NetworkManager => NetworkManager.Singleton;
    }
}
