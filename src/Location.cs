/*
 * A serializable grid coordinate. The == and != operators compare x and y rather than references,
 * so BreakField entries match by cell.
 */
using System;

[Serializable]
public class Location
{
    public int x;
    public int y;

    public Location(int vtx, int vty)
    {
        x = vtx;
        y = vty;
    }

    public Location()
    {
        x = 0;
        y = 0;
    }

    public static bool operator ==(Location lc1, Location lc2)
    {
        // Both operands are dereferenced, so comparing against a null Location throws.
        return lc1.x == lc2.x && lc1.y == lc2.y;
    }

    public static bool operator !=(Location lc1, Location lc2)
    {
        return lc1.x != lc2.x || lc1.y != lc2.y;
    }
}
