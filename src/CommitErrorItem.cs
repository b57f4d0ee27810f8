/*
 * Pairs a ChangeItem with the exception raised for it and builds a display Identifier from Nummer
 * and Name, taking the target article or, for removals, the stored one.
 */
using System;

namespace Artikelstammabgleich
{
    internal class CommitErrorItem
    {
        public CommitErrorItem(ChangeItem changeItem, Exception error)
        {
            ChangeItem = changeItem ?? throw new ArgumentNullException(nameof(changeItem));
            Error = error ?? throw new ArgumentNullException(nameof(error));

            var artikel = ChangeItem.NewValue ?? ChangeItem.OldValue;
            Identifier = artikel.Nummer + " " + artikel.Name;
        }

        public string Identifier { get;  }

        public ChangeItem ChangeItem { get; }

        public Exception Error { get; }
    }
}
