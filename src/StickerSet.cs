using System.Xml.Serialization;

using UnityEngine;


/// <summary>
/// Holds the three textures of one sticker set.
/// </summary>
public class StickerSet : MonoBehaviour
{
    public Texture m_mainTex;
    public Texture m_amelioTex;
    public Texture m_emissiveTex;

}
