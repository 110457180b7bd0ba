// Stand-ins for the libraries the game uses beside the engine (not the real libraries): Cinemachine's
// virtual camera, the A* Pathfinding Project's AIPath, MyBox's inspector attributes, and Facepunch
// Steamworks in place of the Steam client, which is not rebuilt: achievements are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    // Follows its target, offset by the framing transposer on a child, inside the confiner's bounds.
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public LensSettings m_Lens;

        void LateUpdate()
        {
            if (!Follow) return;
            var framing = GetComponentInChildren<CinemachineFramingTransposer>();
            Vector2 target = Follow.position + (framing ? framing.m_TrackedObjectOffset : Vector3.zero);
            var confiner = GetComponent<CinemachineConfiner>();
            if (confiner && confiner.Bounds(out var min, out var max))
                target = new Vector2(Mathf.Clamp(target.x, min.x, max.x), Mathf.Clamp(target.y, min.y, max.y));
            transform.position = new Vector3(target.x, target.y, transform.position.z);
        }
    }

    public class CinemachineFramingTransposer : MonoBehaviour
    {
        public Vector3 m_TrackedObjectOffset;
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public PolygonCollider2D m_BoundingShape2D;
        bool cached;
        Vector2 min, max;

        // The bounds of the shape are cached until the path cache is invalidated.
        internal bool Bounds(out Vector2 lower, out Vector2 upper)
        {
            if (!cached && m_BoundingShape2D && m_BoundingShape2D.points.Length > 0)
            {
                min = max = m_BoundingShape2D.points[0];
                foreach (var p in m_BoundingShape2D.points)
                {
                    min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                    max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
                }
                cached = true;
            }
            lower = min;
            upper = max;
            return cached;
        }

        public void InvalidatePathCache() => cached = false;
    }
}

namespace Pathfinding
{
    // Moves straight toward the destination at maxSpeed while enabled and allowed to move.
    public class AIPath : MonoBehaviour
    {
        public float radius = 0.5f;
        public float maxSpeed = 1;
        public float endReachedDistance = 0.2f;
        public bool canMove = true;
        [NonSerialized] public Vector3 destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        public bool pathPending => float.IsInfinity(destination.x);
        public bool reachedEndOfPath => !pathPending && Vector2.Distance(transform.position, destination) <= endReachedDistance;

        void Update()
        {
            if (!canMove || pathPending || reachedEndOfPath) return;
            Vector2 position = transform.position;
            Vector2 toGo = (Vector2)destination - position;
            float step = maxSpeed * Time.deltaTime;
            position = toGo.magnitude <= step ? (Vector2)destination : position + toGo.normalized * step;
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        void Update()
        {
            var ai = GetComponent<AIPath>();
            if (target && ai) ai.destination = target.position;
        }
    }
}

// Marks the pathfinding graph of a room.
public class AstarPath : MonoBehaviour { }

namespace MyBox
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalFieldAttribute : Attribute
    {
        /// <summary>
        /// The constructor keeps none of its arguments; MyBox's attribute stores them so that its
        /// drawer can show or hide the field by the named field's value.
        /// </summary>
        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SeparatorAttribute : Attribute
    {
        public SeparatorAttribute(string title) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute { }
}

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        /// <summary>
        /// Gives the operating system's user name, where Facepunch's SteamClient.Name gives the
        /// Steam persona name.
        /// </summary>
        public static string Name => IsValid ? Environment.UserName : throw new InvalidOperationException("Steam is not initialized");

        /// <summary>
        /// Never fails and ignores both arguments; the real Init starts the Steam API for appid and
        /// throws when it cannot.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (IsValid) throw new InvalidOperationException("The Steam client was started twice");
            IsValid = true;
        }

        // Nothing here answers asynchronously, so there are no callbacks to deliver.
        public static void RunCallbacks() { }

        public static void Shutdown() => IsValid = false;
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        internal static readonly HashSet<string> achieved = new HashSet<string>();
        readonly string id;

        public Achievement(string name) { id = name; }

        public bool State => achieved.Contains(id);

        /// <summary>
        /// apply is ignored and nothing is stored; in Facepunch, Trigger with apply also calls
        /// StoreStats to send the change to Steam.
        /// </summary>
        public bool Trigger(bool apply = true)
        {
            if (!SteamClient.IsValid) return false;
            achieved.Add(id);
            return true;
        }

        public bool Clear()
        {
            if (!SteamClient.IsValid) return false;
            achieved.Remove(id);
            return true;
        }
    }
}
