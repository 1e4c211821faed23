/*
 * Holds the item-use state. UseItem turns an int into the chosen Item, sets isUseItem and spawns a
 * highlight effect at a fixed position for that item, after clearing all pooled effects. MoveBox
 * reads isUseItem to send the next box click to OnUseItem instead of a normal break.
 */
using UnityEngine;
public class ControlItem : MonoBehaviour
{
    public static ControlItem instance;
    public bool isUseItem; // Kiểm tra có dùng item không
    public Item _item;
    public GameObject itemEffect;
    public Vector3 pos;
    public int coinItemBreak;
    public int coinItemChange1;
    public int coinItemChange9;

    public bool isSpawnEf;
    public void SpawnItemEffect()
    {
        EffectPool.Pool.DespawnAll();
        isSpawnEf = true;
        // A value matching none of these cases spawns no effect, but isSpawnEf has already been
        // set true.
        switch (_item)
        {
            case Item.Change1:
                EffectPool.Pool.Spawn(itemEffect,new Vector3(0.33f,3.66f,0), Quaternion.identity);
                break;
            case Item.Break:
                EffectPool.Pool.Spawn(itemEffect, new Vector3(1.62f,3.66f,0), Quaternion.identity);
                break;
            case Item.Change9:
                EffectPool.Pool.Spawn(itemEffect, new Vector3(2.88f, 3.66f, 0), Quaternion.identity);
                break;
        }    
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
        isUseItem = false;
        isSpawnEf = false;
    }

    public void UseItem(int item)
    {
        isUseItem = true;
        // The cast is unchecked, so an int outside the enum still becomes an Item and then falls
        // through the switch.
        _item = (Item)item;
        SpawnItemEffect();
    }    
}
