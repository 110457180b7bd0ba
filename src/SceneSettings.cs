/*
 * Serializable per-scene settings: pathfinding, a camera confiner polygon, background sprite and
 * scale, scale and Y limits, bounds, starting and saved coordinates, and linked objects.
 */
using System;
using MyBox;
using Pathfinding;
using UnityEngine;

[Serializable]
public class SceneSettings
{
    public string Name;
    public AstarPath scenePathingSettings;
    public PolygonCollider2D camConfiner;
    public Sprite BGImage;
    public float BGScale = 2;
    /// <summary>
    /// Defaults give a scale range of 1 to 2 and a Y range of -200 to 0.
    /// </summary>
    public float maxScaleFactor = 2;
    public float minScaleFactor = 1;
    public float maxY = 0;
    public float minY = -200;
    public Vector2 maxBounds = new Vector2(100000, -100000);
    public Vector2 minBounds = new Vector2(-100000, 100000);
    public Vector2 startingCoords;
    public Vector2 lastSavedCoords;
    public float generalScaling = 1;
    public GameObject[] linkedObjects;

}
