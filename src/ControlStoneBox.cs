/*
 * A stone box with a countdown in its value. On each OnBreak event, while active, it loses one
 * point if any of its four neighbour cells is in ControlGame's BreakField. At zero or below it
 * returns to BoxPool, frees its BoxMatrix cell, triggers the MoveBox delegate and resets to 1 for
 * its next use from the pool.
 */
using Observer;
using UnityEngine;
using UnityEngine.UI;
public class ControlStoneBox : MonoBehaviour
{
    public int value;
    void Start()
    {
        this.RegisterListener(EventID.OnBreak, (param) => ReduceValue());
    }

    /// <summary>
    /// Each match breaks out of the loop, so one break costs at most one point, however many
    /// neighbours were broken. For example, value 2 with one adjacent break drops to 1; a second
    /// adjacent break drops it to 0 and removes the stone.
    /// </summary>
    void ReduceValue()
    {
        if (gameObject.activeInHierarchy)
        {
            Location currentStone = GetComponent<MoveBox>().vt;
            Location up = new Location(currentStone.x, currentStone.y + 1);
            Location down = new Location(currentStone.x, currentStone.y - 1);
            Location left = new Location(currentStone.x - 1, currentStone.y);
            Location right = new Location(currentStone.x + 1, currentStone.y);
            for (int i = 0; i < ControlGame.instance.BreakField.Count; i++)
            {
                // The edge checks skip a neighbour that would lie off the board. For example, at x
                // = size - 1 the right cell is never compared.
                if (currentStone.x != ControlGame.instance.size - 1 &&  right == ControlGame.instance.BreakField[i])
                {
                    value--;
                    GetComponentInChildren<Text>().text = value.ToString();
                    break;
                }

                if (currentStone.x != 0 && left == ControlGame.instance.BreakField[i])
                {
                    value--;
                    GetComponentInChildren<Text>().text = value.ToString();
                    break;
                }

                if (currentStone.y != ControlGame.instance.size - 1 && up == ControlGame.instance.BreakField[i])
                {
                    value--;
                    GetComponentInChildren<Text>().text = value.ToString();
                    break;
                }

                if (currentStone.y != 0 && down == ControlGame.instance.BreakField[i])
                {
                    value--;
                    GetComponentInChildren<Text>().text = value.ToString();
                    break;
                }
            }         
            if (value <= 0)
            {
                BoxPool.Pool.Despawn(transform);
                // The cell is freed before MoveBox fires, so the boxes moving in see it as Space.
                ControlGame.instance.BoxMatrix[currentStone.x, currentStone.y] = BoxColor.Space;
                ControlGame.instance.MoveBox();
                // The text is reset too, so a respawned instance shows 1 rather than its last
                // count.
                value = 1;
                GetComponentInChildren<Text>().text = value.ToString();
            }
        }
      
    }
}
