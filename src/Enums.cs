/// <summary>
/// 0 to 4 are the colours that boards are rolled from and index ControlGame.Box; Stone is Box[5].
/// Space is the empty cell.
/// </summary>
public enum BoxColor
{
    Blue,
    Green,
    Pupple,
    Red,
    Yellow,
    Stone,
    Space
}

public enum GameMode
{
    Casual,
    Classic,
    Survival
}

public enum Menu
{
    Start,
    Ingame
}

public enum IngameMenu
{
    Casual,
    ClassicAndSurvival
}

public enum IngameMode
{
    Play,
    Lost,
    GameOver
}

/// <summary>
/// In the order of ControlItem's coin prices: coinItemBreak, coinItemChange1, coinItemChange9.
/// </summary>
public enum Item
{
    Break,
    Change1,
    Change9
}
