/*
 * Binds an input processor component to one gamepad slot and turns that gamepad's state into a
 * per-frame status for RoleInput. Setting InstanceIndex fetches the slot's gamepad list from
 * XboxishGamepad.Get, keeps the first entry and clones the component once for each further entry,
 * so every gamepad kind in the slot gets its own processor. ProcessInput then checks availability,
 * refreshes the gamepad's press flags and hands off to the subclass.
 */
using UnityEngine;

namespace ControlTypes
{
    public abstract class XboxishGamepadProcessor : RoleInputProcessor, MultipleInstanceProcessor
    {
        protected XboxishGamepad gamepad;
        private int gamepadIndex;

        public int InstanceIndex
        {
            get { return gamepadIndex; }
            set
            {
                gamepadIndex = value;

                // Clones made below already have a gamepad, so setting their index stops here
                // instead of fanning out again.
                if (gamepad != null)
                    return;

                var list = XboxishGamepad.Get(gamepadIndex);
                int count = list.Count;

                if (count == 0)
                {
                    // With no gamepads for this slot, the processor removes itself.
                    Destroy(this);
                    return;
                }

                gamepad = list[0];

                if (count > 1)
                {
                    GameObject go = gameObject;
                    System.Type type = GetType();
                    for (int i = 1; i < count; ++i)
                    {
                        // AddComponent uses the concrete subclass type, so each clone runs the
                        // same ProcessGamepadInput.
                        var component = (XboxishGamepadProcessor)go.AddComponent(type);
                        component.gamepad = list[i];
                        component.InstanceIndex = value;
                    }
                }
            }
        }

        public override ProcessorStatus ProcessInput()
        {
            // InstanceIndex must have been set before this runs, because gamepad is dereferenced
            // here.
            if (!gamepad.IsAvailable())
                return ProcessorStatus.UNAVAILABLE;
            // XboxishGamepad.Update skips repeat calls within a frame, so processors sharing one
            // gamepad object all read the same PressedThisFrame flags.
            gamepad.Update();
            ProcessGamepadInput();
            return gamepad.IsActive() ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
        }

        /// <summary>
        /// Called every frame the gamepad is available, to process its input for this frame.
        /// </summary>
        public abstract void ProcessGamepadInput();
    }
}
