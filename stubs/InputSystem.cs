//Stand-in for Unity's Input System, which is not rebuilt: actions bound to keyboard keys,
//and the keyboard's part through PlayerInput: pressing a key performs each enabled action bound to it.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.LowLevel
{
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        /// <summary>
        /// Empty in this stub; Unity's context also gives the action, its phase and ReadValue.
        /// </summary>
        public struct CallbackContext
        {
        }

        public string binding;
        public bool enabled;
        public Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
    }

    public class InputActionMap
    {
        public List<InputAction> actions = new List<InputAction>();

        public InputAction AddAction(string name, string binding)
        {
            // The name is dropped here, unlike Unity, where the action keeps it and FindAction
            // looks it up.
            var action = new InputAction { binding = binding };
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(action => action.Enable());
    }

    public class InputActionAsset
    {
        public List<InputActionMap> actionMaps = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap();
            actionMaps.Add(map);
            return map;
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;

        public void PressKey(char key)
        {
            foreach (var map in actions.actionMaps)
            {
                foreach (var action in map.actions.FindAll(action => action.enabled && action.binding == "<Keyboard>/" + key))
                {
                    action.performed?.Invoke(new InputAction.CallbackContext());
                }
            }
        }
    }
}
