/*
 * One purchase offer: its price, store product id and amounts.
 */
using UnityEngine;

public struct SCellpass
{
    public int Id;
    public int Resource;
    public float Price;
    public int Ranch;
    public int Credits;
    public int Promo;
    public string ITunesProductId;
}
