// Stand-in for Netcode for GameObjects (Unity.Netcode, Unity.Netcode.Components, Unity.Netcode.Transports.UTP)
// and the Unity.Collections package that it brings: one machine and no traffic. A host is server and client 0;
// an RPC runs at once where it is called, as Netcode runs RPCs on a host. A client finds no host: its
// connection fails a frame after it starts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Collections
{
    public struct FixedString64Bytes { }
}

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        T value;

        public NetworkVariable(T value = default) => this.value = value;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; internal set; }
        public event Action<ulong> OnClientConnectedCallback, OnClientDisconnectCallback;
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsListening { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public ulong LocalClientId { get; private set; }
        public Dictionary<ulong, NetworkClient> ConnectedClients { get; } = new();
        public List<NetworkClient> ConnectedClientsList => ConnectedClients.Values.ToList();
        int failFrame = -1;

        public NetworkManager() => Singleton = this;

        // Server and client 0: every NetworkObject of the scene is spawned.
        public bool StartHost()
        {
            IsServer = IsClient = IsListening = true;
            LocalClientId = 0;
            ConnectedClients[0] = new NetworkClient { ClientId = 0 };
            foreach (var o in Engine.Live<NetworkObject>().Where(o => !o.IsSpawned)) o.Spawn();
            OnClientConnectedCallback?.Invoke(0);
            return true;
        }

        public bool StartClient()
        {
            IsClient = IsListening = true;
            failFrame = Time.frameCount + 1;
            return true;
        }

        void Update()
        {
            if (failFrame < 0 || Time.frameCount < failFrame) return;
            failFrame = -1;
            Shutdown();
            OnClientDisconnectCallback?.Invoke(LocalClientId);
        }

        public void Shutdown()
        {
            IsServer = IsClient = IsListening = false;
            ConnectedClients.Clear();
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }
        public ulong OwnerClientId { get; private set; }
        public NetworkManager NetworkManager => NetworkManager.Singleton;

        public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(0, destroyWithScene);

        /// <summary>
        /// Spawns whether or not a server is running, unlike Netcode, which throws when a
        /// non-server spawns; this stub also ignores destroyWithScene.
        /// </summary>
        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
        {
            IsSpawned = true;
            OwnerClientId = clientId;
            foreach (var b in Engine.Tree(gameObject).SelectMany(o => o.components).OfType<NetworkBehaviour>().ToList())
                b.OnNetworkSpawn();
        }

        /// <summary>
        /// Calls no despawn callback, unlike Netcode, which calls OnNetworkDespawn on the object's
        /// NetworkBehaviours.
        /// </summary>
        public void Despawn(bool destroy = true)
        {
            IsSpawned = false;
            if (destroy) Destroy(gameObject);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsOwner => NetworkManager != null && NetworkObject != null && NetworkObject.IsSpawned && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;
        public virtual void OnNetworkSpawn() { }
        public virtual void OnDestroy() { }
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }

        public ConnectionAddressData ConnectionData;
    }
}
