// Stand-in for the engine's legacy networking BitStream: values written in order are read back in the same order.
// There is deliberately no Vector2 overload (the game serializes Vector2 itself, as x then y).
using System.Collections.Generic;

namespace UnityEngine
{
    public class BitStream
    {
        readonly List<object> values = new List<object>();
        int readIndex;

        public bool isWriting { get; private set; }

        public bool isReading
        {
            get { return !isWriting; }
        }

        void Next<T>(ref T value)
        {
            if (isWriting)
                values.Add(value);
            else
                value = (T)values[readIndex++];
        }

        public void Serialize(ref bool value) { Next<bool>(ref value); }

        public void Serialize(ref char value) { Next<char>(ref value); }

        public void Serialize(ref short value) { Next<short>(ref value); }

        public void Serialize(ref int value) { Next<int>(ref value); }

        public void Serialize(ref float value) { Next<float>(ref value); }

        public void Serialize(ref Quaternion value) { Next<Quaternion>(ref value); }

        public void Serialize(ref Vector3 value) { Next<Vector3>(ref value); }

        public void Serialize(ref NetworkPlayer value) { Next<NetworkPlayer>(ref value); }

        public void Serialize(ref NetworkViewID value) { Next<NetworkViewID>(ref value); }
    }
}
