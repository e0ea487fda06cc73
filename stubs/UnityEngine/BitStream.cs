// Stand-in for the engine's legacy networking BitStream: values written in order are read back in the same order.
// There is deliberately no Vector2 overload (the game serializes Vector2 itself, as x then y).
using System.Collections.Generic;

namespace UnityEngine
{
    public class BitStream
    {
        readonly List<object> values = new List<object>();
        int readIndex;

        // Host side: a writing stream, later turned into a reading one with BeginReading.
        public BitStream(bool isWriting)
        {
            this.isWriting = isWriting;
        }

        public bool isWriting { get; private set; }

        public bool isReading
        {
            get { return !isWriting; }
        }

        // Host side: from now on Serialize reads back what was written, from the first value.
        public void BeginReading()
        {
            isWriting = false;
            readIndex = 0;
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
