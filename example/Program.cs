using System;

public static class Program
{
    /// <summary>
    /// Prints the start screen, then one screen after each typed command, until quit or the end of
    /// the input.
    /// </summary>
    public static void Main()
    {
        GameScene scene = new GameScene(true);
        Console.Write(scene.Do(""));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(scene.Do(line));
        }
    }
}
