// Stand-in for Unity's legacy networking (Network, NetworkView, RPCMode, BitStream, ...): one machine with no peers.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, All = 2 }

	public struct NetworkMessageInfo {
	}

	public struct NetworkPlayer {
		public string ipAddress { get { return "127.0.0.1"; } }
		public string externalIP { get { return ""; } }
	}

	public struct NetworkViewID {
		internal int id;
		public override string ToString() { return "AllocatedID: " + id; }
	}

	public static class Network {
		// No server is started on this machine, so it is not the server and has no peers.
		public static bool isServer { get { return false; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }

		public static void Disconnect() {
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			return Object.Instantiate(prefab, position, rotation);
		}

		public static void Destroy(GameObject gameObject) {
			Object.Destroy(gameObject);
		}
	}

	// The master server that lists hosted games: on one machine it only keeps the host that this machine registered.
	public static class MasterServer {
		internal static string[] registeredHost;

		public static void RegisterHost(string gameTypeName, string gameName, string comment) {
			registeredHost = new string[] { gameTypeName, gameName, comment };
		}

		public static void UnregisterHost() {
			registeredHost = null;
		}
	}

	public class NetworkView : Behaviour {
		static int lastId;
		[System.NonSerialized] int id; // a copy gets its own

		public NetworkViewID viewID {
			get {
				if (id == 0) {
					id = ++lastId;
				}
				return new NetworkViewID { id = id };
			}
		}

		public bool isMine { get { return true; } }

		// Others reach nobody; All (and Server, on the server) call the [RPC] method on this object's scripts.
		public void RPC(string name, RPCMode mode, params object[] args) {
			if (mode == RPCMode.Others || (mode == RPCMode.Server && !Network.isServer)) {
				return;
			}
			foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>()) {
				MethodInfo method = script.gameObject == gameObject ? script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if (method != null && method.IsDefined(typeof(RPC))) {
					method.Invoke(script, args);
				}
			}
		}
	}

	public class BitStream {
		List<object> values = new List<object>();
		int next;

		internal BitStream(bool isWriting) {
			this.isWriting = isWriting;
		}

		public bool isWriting { get; private set; }

		public void Serialize(ref float value) {
			if (isWriting) values.Add(value); else value = (float)values[next++];
		}

		public void Serialize(ref int value) {
			if (isWriting) values.Add(value); else value = (int)values[next++];
		}
	}
}
