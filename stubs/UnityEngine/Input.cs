// Stand-in for the Unity engine's input (not the real engine): the legacy Input class and the Input
// System's PlayerInput actions, fed by the host through Engine.Pointer and Engine.Key.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;
    }

    [Serializable]
    public class InputActionAsset
    {
        public List<InputAction> actionList;

        public InputAction this[string actionNameOrId] =>
            actionList.FirstOrDefault(a => a.name == actionNameOrId) ?? throw new KeyNotFoundException($"No input action is named {actionNameOrId}");

        // A left press performs the actions bound to the left button.
        internal void Press()
        {
            foreach (var action in actionList.Where(a => a.binding == "<Mouse>/leftButton").ToList())
                try { action.Perform(); }
                catch (Exception e) { Debug.LogException(e); }
        }
    }

    [Serializable]
    public class InputAction
    {
        public string name;
        public string binding;
        public event Action<CallbackContext> performed;

        public struct CallbackContext { }

        internal void Perform() => performed?.Invoke(new CallbackContext());

        // An action bound to the pointer's position reads it; any other reads its default.
        public TValue ReadValue<TValue>() where TValue : struct =>
            binding == "<Pointer>/position" ? (TValue)(object)(Vector2)Input.mousePosition : default;
    }
}

namespace UnityEngine.InputSystem.EnhancedTouch
{
    public static class EnhancedTouchSupport
    {
        public static void Enable() { }
    }
}
