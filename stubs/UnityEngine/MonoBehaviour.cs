// Stand-in for the engine's MonoBehaviour: the base of scripts; runs coroutines.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; the engine refuses it on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!attachedTo.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(routine, this);
            EngineLoop.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null)
                return;
            coroutine.done = true;
            EngineLoop.coroutines.Remove(coroutine);
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in EngineLoop.coroutines.Where(c => c.owner == this).ToArray())
                StopCoroutine(coroutine);
        }
    }
}
