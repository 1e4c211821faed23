/*
 * Box behaviour for the grid. Each instance adds Move to ControlGame's MoveBox delegate and, on
 * each call, slides from cell vt to newVt in ten steps; newVt must already hold the target cell.
 * Clicking a box starts a normal break in one of two ways. Without an item selected, it seeds
 * BreakField with this cell, lets FindBox grow it, and posts OnBreak if more than one cell
 * results. With an item selected, it seeds BreakField with this cell and posts OnUseItem.
 */
using System.Collections;
using System.Collections.Generic;
using Observer;
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveBox : MonoBehaviour
{
    public Location vt;
    public Location tmpVt;
    public Location newVt;
    public bool canMove;

    void Start()
    {
        ControlGame.instance.MoveBox += Move;
        canMove = true;
    }

    public void Move()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(WaitForMove());
        }
    }

    public IEnumerator WaitForMove()
    {
        if (canMove)
        {
            ControlGame game = ControlGame.instance;
            // The world x comes from the column y and the world y from the row x, offset by bot.
            // scale shrinks spacing on larger boards: size 10 gives 1, size 14 gives about 0.714.
            float firstBoxPos = game.fPos - game.fPos / game.size;
            float scale = 10f / game.size;
            Vector3 to = new Vector3(firstBoxPos + game.kc * scale * newVt.y, firstBoxPos - game.bot + game.kc * scale * newVt.x, 0);
            Vector3 from = new Vector3(firstBoxPos + game.kc * scale * vt.y, firstBoxPos - game.bot + game.kc * scale * vt.x, 0);
            // step is one tenth of the move, so ten steps land exactly on to. The position is
            // added to rather than set, so the box must start at from.
            Vector3 step = (to - from) / 10f;
            // vt takes the new cell before the slide, so grid lookups during the animation already
            // see the box in its target cell.
            vt = newVt;
            for (int i = 0; i < 10; i++)
            {
                transform.position += step;
                yield return new WaitForSeconds(0.007f);
            }
            yield return null;
        }
        yield return null;
    }

    void OnMouseDown()
    {
        // Clicks that land on UI are ignored, so they don't reach the board.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        ControlGame game = ControlGame.instance;
        if (!ControlItem.instance.isUseItem)
        {
            if (!game.isPause && game.canClick && game.BoxMatrix[vt.x, vt.y] != BoxColor.Stone)
            {
                game.BreakField.Clear();
                game.BreakField.Add(vt);
                game.FindBox(game.BoxMatrix);
                // A count of 1 means FindBox added nothing beyond the clicked cell, so no OnBreak
                // is posted and stones keep their value.
                if (game.BreakField.Count != 1)
                {
                    this.PostEvent(EventID.OnBreak);
                }
            }
        }
        else
        {
            // Any click in item mode clears the highlight. Unlike the normal branch, this one does
            // not check isPause.
            EffectPool.Pool.DespawnAll();
            ControlItem.instance.isSpawnEf = false;
            if (game.canClick && game.BoxMatrix[vt.x, vt.y] != BoxColor.Stone)
            {
                game.BreakField.Clear();
                game.BreakField.Add(vt);
                this.PostEvent(EventID.OnUseItem);
            }
        }
    }
}
