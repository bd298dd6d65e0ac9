/*
 * Serializable data edited in the Inspector: each car holds unlock flags, its skin list and
 * current skin, a terrain type and its two prefabs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class Skin
{
    public string id;
    public Texture skinTex;
    public bool isUnlocked;
}

[Serializable]
public class CarEntity
{
    public enum TERRAIN { DEFAULT, CITY, HIGHPOLY };

    [Header("Stats")]
    public string name;
    public string id;
    public bool isUnlocked;
    public bool displayName;
    public Skin currentSkin;
    public List<Skin> skins;
    public TERRAIN terrain;

    [Header("Prefabs")]
    public GameObject carSelectionPrefab;
    public GameObject carPlayerPrefab;
}
