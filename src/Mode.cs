/// <summary>
/// The win rule of a game: four in a row, four in a column, or in Advance also a diagonal.
/// </summary>
public enum Mode
{
    Row,
    Coloum,
    Advance
}
