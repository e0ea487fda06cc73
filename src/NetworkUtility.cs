/*
 * Collects helpers for Unity's legacy networking: tests of peer role and message origin, an
 * Instantiate that falls back to a local copy when offline, and BitStream extensions. Most
 * serializers share one shape. When the stream is reading, they fill a fresh local and pass it to
 * the setter; otherwise they take the getter's value and write it, so each side calls only one
 * delegate. Nullable vectors travel as a presence flag followed by the value, and transforms
 * travel as their NetworkViewID.
 */
using System;
using UnityEngine;
using System.Net;

public static class NetworkUtility
{
    public static bool Offline
    {
        // Disconnected is the only role counted as offline, so a peer that is still Connecting
        // counts as online here.
        get { return Network.peerType == NetworkPeerType.Disconnected; }
    }

    /// <summary>
    /// These numeric values are passed as the group argument of Network.Instantiate.
    /// </summary>
    public enum Groups
    {
        Default = 0,
        LevelLoading = 1,
        NetworkViewIDChange = 2,
    }

    public static bool SentBySelf(NetworkMessageInfo info)
    {
        var networkPlayer = info.sender;
        // A local message is recognised by an empty sender IP or a loopback external IP.
        return networkPlayer.ipAddress == string.Empty || networkPlayer.externalIP == "127.0.0.1";
    }

    public static bool IsFromServer(NetworkMessageInfo info)
    {
        // On the server, a message from the server is one that the server sent itself.
        if (Network.isServer)
        {
            return SentBySelf(info);
        }

        // On a client, Network.connections[0] is taken as the server.
        return info.sender == Network.connections[0];
    }

    public static bool IsFromOwner(NetworkMessageInfo info, NetworkView nv)
    {
        NetworkPlayer owner = nv.owner;

        // SentBySelf treats such a sender as the local peer, so the owner is compared with the
        // local player rather than with info.sender.
        if (SentBySelf(info))
        {
            return owner == Network.player;
        }
        else
        {
            return info.sender == owner;
        }
    }

    public static GameObject Instantiate(GameObject original, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), int group = (int)Groups.Default)
    {
        // Offline, the group is ignored and the copy exists only on this machine.
        if (Offline)
        {
            return (GameObject)GameObject.Instantiate(original, position, rotation);
        }
        else
        {
            // Online, the object is created through the network in this group, so the other peers
            // create it too.
            return (GameObject)Network.Instantiate(original, position, rotation, group);
        }
    }

    /// <summary>
    /// Reading replaces transform with the one whose NetworkView has the received ID, or with null;
    /// writing leaves transform unchanged.
    /// </summary>
    public static void SerializeTransformByNetworkViewID(this BitStream stream, ref Transform transform)
    {
        if (stream.isReading)
        {
            NetworkViewID nvid = new NetworkViewID();

            // When reading, Serialize fills nvid from the stream, so the new NetworkViewID is only
            // a holder.
            stream.Serialize(ref nvid);
            transform = NetworkViewIDToTransform(nvid);
        }
        else
        {
            // A null transform, or one without a NetworkView, is sent as unassigned, which the
            // reader turns back into null.
            NetworkViewID nvid = TransformToNetworkViewID(transform);

            stream.Serialize(ref nvid);
        }
    }

    public static void SerializeTransformByNetworkViewID(this BitStream stream, Func<Transform> getFunc, Action<Transform> setAction)
    {
        if (stream.isReading)
        {
            Transform target = null;
            stream.SerializeTransformByNetworkViewID(ref target);

            setAction(target);
        }
        else
        {
            Transform value = getFunc();
            // value is a local variable, so writing through the ref cannot reassign whatever the
            // getter read from.
            stream.SerializeTransformByNetworkViewID(ref value);
        }
    }

    public static NetworkViewID TransformToNetworkViewID(Transform transform)
    {
        if (transform == null)
        {
            // unassigned serves as the null marker in both directions, paired with
            // NetworkViewIDToTransform.
            return NetworkViewID.unassigned;
        }

        var nv = transform.GetComponent<NetworkView>();

        if (nv == null)
        {
            return NetworkViewID.unassigned;
        }

        return nv.viewID;
    }

    public static Transform NetworkViewIDToTransform(NetworkViewID nvid)
    {
        if (nvid == NetworkViewID.unassigned)
        {
            return null;
        }

        // An ID whose view no longer exists here also yields null.
        var nv = NetworkView.Find(nvid);

        if (nv == null)
        {
            return null;
        }

        return nv.transform;
    }

    /// <summary>
    /// The wire form is a presence bool, then the vector only when that bool is true: writing null
    /// sends just false, and reading false sets v to null.
    /// </summary>
    public static void Serialize(this BitStream stream, ref Vector3? v)
    {
        bool hasValue = v.HasValue;
        // When reading, the initial HasValue is only a placeholder, because Serialize overwrites
        // hasValue with the received flag.
        stream.Serialize(ref hasValue);

        if (hasValue)
        {
            if (stream.isReading)
            {
                Vector3 value = new Vector3();
                stream.Serialize(ref value);
                v = value;
            }
            else
            {
                Vector3 value = v.Value;
                stream.Serialize(ref value);
            }
        }
        else if (stream.isReading)
        {
            v = null;
        }
    }

    /// <summary>
    /// Uses the same flag-then-value form as the Vector3? overload, with the vector written by the
    /// x-then-y helper at the end of the class.
    /// </summary>
    public static void Serialize(this BitStream stream, ref Vector2? v)
    {
        bool hasValue = v.HasValue;
        stream.Serialize(ref hasValue);

        if (hasValue)
        {
            if (stream.isReading)
            {
                Vector2 value = new Vector2();
                stream.Serialize(ref value);
                v = value;
            }
            else
            {
                Vector2 value = v.Value;
                stream.Serialize(ref value);
            }
        }
        else if (stream.isReading)
        {
            v = null;
        }
    }

    public static void Serialize(this BitStream stream, Func<bool> getFunc, Action<bool> setAction)
    {
        if (stream.isReading)
        {
            bool value = false;
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            bool value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<char> getFunc, Action<char> setAction)
    {
        if (stream.isReading)
        {
            char value = new char();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            char value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<short> getFunc, Action<short> setAction)
    {
        if (stream.isReading)
        {
            short value = new short();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            short value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<int> getFunc, Action<int> setAction)
    {
        if (stream.isReading)
        {
            int value = new int();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            int value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<float> getFunc, Action<float> setAction)
    {
        if (stream.isReading)
        {
            float value = new float();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            float value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<Quaternion> getFunc, Action<Quaternion> setAction)
    {
        if (stream.isReading)
        {
            Quaternion value = new Quaternion();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            Quaternion value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<Vector3> getFunc, Action<Vector3> setAction)
    {
        if (stream.isReading)
        {
            Vector3 value = new Vector3();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            Vector3 value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<NetworkPlayer> getFunc, Action<NetworkPlayer> setAction)
    {
        if (stream.isReading)
        {
            NetworkPlayer value = new NetworkPlayer();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            NetworkPlayer value = getFunc();
            stream.Serialize(ref value);
        }
    }

    public static void Serialize(this BitStream stream, Func<NetworkViewID> getFunc, Action<NetworkViewID> setAction)
    {
        if (stream.isReading)
        {
            NetworkViewID value = new NetworkViewID();
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            NetworkViewID value = getFunc();
            stream.Serialize(ref value);
        }
    }

    /// <summary>
    /// Delegates to the ref Vector3? overload, so the presence flag goes on the wire.
    /// </summary>
    public static void Serialize(this BitStream stream, Func<Vector3?> getFunc, Action<Vector3?> setAction)
    {
        if (stream.isReading)
        {
            Vector3? value = null;
            stream.Serialize(ref value);
            setAction(value);
        }
        else
        {
            Vector3? value = getFunc();
            stream.Serialize(ref value);
        }
    }

    /// <summary>
    /// The vector is written by the ref Vector2 helper below as two floats, x then y.
    /// </summary>
    public static void Serialize(this BitStream stream, Func<Vector2> getFunc, Action<Vector2> setAction)
    {
        if (stream.isReading)
        {
            Vector2 value = new Vector2();
            Serialize(stream, ref value);
            setAction(value);
        }
        else
        {
            Vector2 value = getFunc();
            Serialize(stream, ref value);
        }
    }

    /// <summary>
    /// Forwards to the Serialize overload whose delegate types match.
    /// </summary>
    public static void SerializeVector2(this BitStream stream, Func<Vector2> getFunc, Action<Vector2> setAction)
    {
        stream.Serialize(getFunc, setAction);
    }

    public static void SerializeVector3(this BitStream stream, Func<Vector3> getFunc, Action<Vector3> setAction)
    {
        stream.Serialize(getFunc, setAction);
    }

    public static void Serialize(this BitStream stream, Func<Vector2?> getFunc, Action<Vector2?> setAction)
    {
        if (stream.isReading)
        {
            Vector2? value = null;
            Serialize(stream, ref value);
            setAction(value);
        }
        else
        {
            Vector2? value = getFunc();
            Serialize(stream, ref value);
        }
    }

    /// <summary>
    /// Forwards to the Func&lt;Vector2?&gt; overload and so to the flagged form.
    /// </summary>
    public static void SerializeVector2(this BitStream stream, Func<Vector2?> getFunc, Action<Vector2?> setAction)
    {
        stream.Serialize(getFunc, setAction);
    }

    public static void SerializeVector3(this BitStream stream, Func<Vector3?> getFunc, Action<Vector3?> setAction)
    {
        stream.Serialize(getFunc, setAction);
    }

    /// <summary>
    /// Reading and writing both use x then y, so the two sides must keep this order.
    /// </summary>
    public static void Serialize(this BitStream stream, ref Vector2 v)
    {
        stream.Serialize(ref v.x);
        stream.Serialize(ref v.y);
    }

    public static void ConnectTo(IPEndPoint server)
    {
        // The address is passed in its string form, together with the port.
        Network.Connect(server.Address.ToString(), server.Port);
    }
}
