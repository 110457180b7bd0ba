// Stand-in for the Unity engine's rendering side (not the real engine): it draws nothing. Sprites and
// textures are blank placeholders; renderers, the camera, the animator's state, the cursor and the
// screen mode keep the values the game sets, for the host to show.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public string sortingLayerName = "Default";
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        // Screen units map one to one onto world x and y.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips;
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    // Each clip of the controller is a state; the first one plays at the start.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        string state;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public void Play(string stateName) => state = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clips = runtimeAnimatorController.animationClips;
            return new AnimatorStateInfo { length = (clips.FirstOrDefault(c => c.name == state) ?? clips[0]).length };
        }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Engine.Cursor = texture;
    }

    public static class Screen
    {
        public static bool fullScreen = true;
    }
}
