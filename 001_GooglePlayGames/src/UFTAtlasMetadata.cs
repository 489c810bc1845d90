/*
 * Asset that stores an atlas texture, its name and an array of entry metadata.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UFTAtlasMetadata : ScriptableObject
{
    [SerializeField]
    public UFTAtlasEntryMetadata[] entries;

    [SerializeField]
    public Texture2D texture;

    [SerializeField]
    public string atlasName;

}
