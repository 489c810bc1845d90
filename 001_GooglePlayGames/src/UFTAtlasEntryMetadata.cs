/*
 * Holds one atlas entry's name, asset path, pixel and UV rectangles and trimmed flag as
 * Unity-serialized fields, all set together by the constructor. The lowercase properties are
 * read-only views of those fields, though the fields themselves stay public and writable.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UFTAtlasEntryMetadata
{
    [SerializeField]
    public string _name;

    [SerializeField]
    public string _assetPath;

    [SerializeField]
    public Rect _pixelRect;

    [SerializeField]
    public Rect _uvRect;

    [SerializeField]
    public bool _isTrimmed;

    public UFTAtlasEntryMetadata(string name, string assetPath, Rect pixelRect, Rect uvRect, bool isTrimmed)
    {
        _name = name;
        _assetPath = assetPath;
        _pixelRect = pixelRect;
        _uvRect = uvRect;
        _isTrimmed = isTrimmed;
    }

    public string assetPath { get { return _assetPath; } }
    public bool isTrimmed { get { return _isTrimmed; } }
    public string name { get { return _name; } }
    public Rect pixelRect { get { return _pixelRect; } }
    public Rect uvRect { get { return _uvRect; } }
}
