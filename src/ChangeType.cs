namespace Artikelstammabgleich
{
    /// <summary>
    /// What a commit does with one article. None comes first, because an unchanged ChangeItem keeps
    /// the default value.
    /// </summary>
    internal enum ChangeType
    {
        None,
        Add,
        Change,
        Remove,
        RestoreAndChange
    }
}
