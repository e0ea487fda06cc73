// Stand-in for the engine's Behaviour: a component that can be enabled; enabling sends OnEnable, disabling OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledValue = true;

        // A disabled behaviour gets no Start, Update, FixedUpdate or LateUpdate.
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                if (!value)
                    EngineLoop.Disable(this);
                else if (attachedTo.activeInHierarchy && awake)
                    EngineLoop.Enable(this);
            }
        }
    }
}
