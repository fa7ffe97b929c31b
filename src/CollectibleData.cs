using UnityEngine;

/// <summary>
/// One collectible: an image, or a text whose title and body come from LanguageManager by id.
/// </summary>
[System.Serializable]
public class CollectibleData
{
    public int id;
    public bool isImage;
    public Sprite image;
    public Sprite thumbnail;
}
