/*
 * Holds one card's name, its thumbnail and full image textures, the URLs they come from, and
 * whether loading each has started.
 */
using UnityEngine;

public struct SCards
{
    public string m_strName;
    [SerializeField] public Texture2D m_txt2Thumb;
    [SerializeField] public Texture2D m_txt2Image;

    [SerializeField] public string m_strThumbURL;
    [SerializeField] public string m_strImageURL;
    [SerializeField] public bool m_bStartLoadingThumb;
    [SerializeField] public bool m_bStartLoadingImage;
}
