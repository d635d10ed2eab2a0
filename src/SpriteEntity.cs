/*
 * Serializable description of one localised sprite: its key, file name, download url and size.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteEntity
{
    public string des;
    public string name;
    public string url;
    public int width;
    public int height;
}
