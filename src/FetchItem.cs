/*
 * Serializable record of one fetch-quest item: its instance, assigned scene, spawn point and
 * collected state.
 */
using System;
using UnityEngine;

[Serializable]
public class FetchItem
{
    public string itemName;
    public GameObject itemGO;
    public GameObject spawnPoint;
    public string spawnPointName;
    public ScenesManager.ScenesIds scene;
    public bool isCollected;
}
