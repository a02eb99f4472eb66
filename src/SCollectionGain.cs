/*
 * Describes one collection gain: its type kept as a string, an amount, a gift, and an image with a
 * started-loading flag.
 */
using UnityEngine;

public enum enumCollectionGainType
{
    Credits,
    RanchObject,
    Reward,
    Ranch
}

public struct SGain
{
    public string m_strCollectionGainType;
    public int    m_iWin;
    public string m_strGift;
    public string m_strImage;

    public bool      m_bStartedLoadingImage;
    public Texture2D m_txt2Image;
}
