/*
 * Plain data copy of an anchor's start point and name; ToString joins them with colons, for
 * example 1.5:2:anchor3.
 */
using UnityEngine;

public class AnchorData
{
    public float X;
    public float Y;
    public string Name;

    public AnchorData()
    {
        X = 0f;
        Y = 0f;
        Name = string.Empty;
    }

    public AnchorData(Anchor anchor)
    {
        X = anchor.startX;
        Y = anchor.startY;
        Name = anchor.name;
    }

    public override string ToString()
    {
        return X + ":" + Y + ":" + Name;
    }
}
