using UnityEngine;

/// <summary>
/// A clothe on the till's belt; its id indexes the market's prices and sounds.
/// </summary>
public class Clothes : MonoBehaviour
{
    private int clotheID;

    public void setClotheID(int clotheID)
    {
        this.clotheID = clotheID;
    }

    public int getClotheID()
    {
        return clotheID;
    }
}
