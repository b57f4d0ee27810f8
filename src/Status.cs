namespace Artikelstammabgleich
{
    /// <summary>
    /// State of one step of the work flow: connect, import, calculate, commit.
    /// </summary>
    internal enum Status
    {
        NotStarted,
        Running,
        OK,
        Error
    }
}
