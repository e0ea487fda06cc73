// Stand-in for the engine's Animator: parameters by hash, state infos and the root motion (deltaPosition) that the
// host sets, and the look-at target scripts set in OnAnimatorIK (elsewhere it is ignored, as the engine does). Each frame's
// animation step sends OnAnimatorMove and OnAnimatorIK to its object.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        Dictionary<int, AnimatorStateInfo> currentStates = new Dictionary<int, AnimatorStateInfo>();
        bool inIKPass;

        // The root motion of the current frame; set by the host.
        public Vector3 deltaPosition { get; set; }

        public Vector3 lookAtPosition { get; private set; }

        public float lookAtWeight { get; private set; }

        // The CRC-32 of the name's UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public float GetFloat(int id)
        {
            float value;
            floats.TryGetValue(id, out value);
            return value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public bool GetBool(int id)
        {
            bool value;
            bools.TryGetValue(id, out value);
            return value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            currentStates.TryGetValue(layerIndex, out info);
            return info;
        }

        // No layer is ever moving to another state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        // Host side: the state a layer is in (default: none).
        public void SetCurrentAnimatorStateInfo(int layerIndex, AnimatorStateInfo info)
        {
            currentStates[layerIndex] = info;
        }

        // The stand-in poses no limbs: the hands' goals are not kept.
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            if (inIKPass)
                this.lookAtPosition = lookAtPosition;
        }

        public void SetLookAtWeight(float weight)
        {
            if (inIKPass)
                lookAtWeight = weight;
        }

        // The animator starts afresh, also as a copy made by Instantiate.
        void Awake()
        {
            floats = new Dictionary<int, float>();
            bools = new Dictionary<int, bool>();
            currentStates = new Dictionary<int, AnimatorStateInfo>();
        }

        // The animation step (EngineLoop, after Update and the coroutines, before LateUpdate): root motion first,
        // then the IK pass of layer 0.
        internal void Animate()
        {
            SendMessage("OnAnimatorMove", SendMessageOptions.DontRequireReceiver);
            inIKPass = true;
            SendMessage("OnAnimatorIK", 0, SendMessageOptions.DontRequireReceiver);
            inIKPass = false;
        }
    }
}
