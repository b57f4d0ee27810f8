/*
 * Checks the comparison of an imported article list with the stored articles. Each article number
 * gets one change item, in the import's order, with stored articles that are missing from the
 * import at the end. The tests assert each item's kind of change, its merged new value and its
 * readable change messages. A second test checks the German summary phrase for the count of one
 * kind of change.
 */
using System;
using System.Linq;
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel;
using Xunit;

namespace Artikelstammabgleich.Tests
{
    public class CalculateTests
    {
        /// <summary>
        /// Builds a stored article as the server returns it. Every one has group G and cost type
        /// 4000 with Id 1, so only the number, name, price and cost center vary.
        /// </summary>
        private static ArtikelDto Stored(int id, string nummer, string name, decimal preis, int kostenstelleId, string kostenstelle)
        {
            return new ArtikelDto
            {
                Id = id,
                Nummer = nummer,
                Name = name,
                Preis = preis,
                Gruppe = "G",
                Kostenart = new KostenartListDto { Id = 1, Nummer = "4000", Name = "Erlöse" },
                Kostenstelle = new KostenstelleListDto { Id = kostenstelleId, Nummer = kostenstelle },
            };
        }

        /// <summary>
        /// Builds an imported article, always on cost type 4000 so that it matches the stored ones;
        /// a null cost object number is the empty case.
        /// </summary>
        private static ArtikelInfo Imported(string nummer, string name, decimal preis, string kostenstelle, string kostenträger = null)
        {
            return new ArtikelInfo { Nummer = nummer, Name = name, Preis = preis, KArtNr = "4000", KStNr = kostenstelle, KTrNr = kostenträger };
        }

        [Fact]
        public void Calculating_against_the_stored_articles_finds_each_kind_of_change()
        {
            var changed = Stored(2, "A2", "Alt", 5m, 11, "100");
            changed.Kostenträger = new KostenträgerListDto { Id = 21, Nummer = "K1" };
            var deleted = Stored(3, "A3", "Gelöscht", 1m, 11, "100");
            deleted.DeletedAt = new DateTime(2026, 1, 1);
            // A1 matches exactly, A2 differs in name, price and cost center, A3 is deleted on the
            // server but imported unchanged, A4 is stored but not imported, and A5 is only
            // imported.
            var stored = new[] { Stored(1, "A1", "Gleich", 1m, 11, "100"), changed, deleted, Stored(4, "A4", "Fehlt", 1m, 11, "100") };
            var imported = new[]
            {
                Imported("A1", "Gleich", 1m, "100"),
                // An empty cost object number keeps the stored cost object.
                Imported("A2", "Neu", 6m, "200"),
                Imported("A3", "Gelöscht", 1m, "100"),
                Imported("A5", "Hinzu", 2m, "100", "K1"),
            };

            // The items are put into an array so that they can be indexed below.
            var items = MasterData.CreateValidator().GetChangeItems(imported, stored).ToArray();

            // Items follow the import's order, and A4, which is only stored, comes last.
            Assert.Equal(new[] { "A1", "A2", "A3", "A5", "A4" }, items.Select(i => i.Identifier));
            // A3 is RestoreAndChange although no field differs, because its stored copy has
            // DeletedAt set; its Changes are empty.
            Assert.Equal(new[] { ChangeType.None, ChangeType.Change, ChangeType.RestoreAndChange, ChangeType.Add, ChangeType.Remove }, items.Select(i => i.Action).ToArray());

            var a2 = items[1];
            // The new value keeps the stored Id 2, group G and cost object 21, so saving it
            // replaces the stored article with Id 2 rather than adding one.
            Assert.Equal(2, a2.NewValue.Id);
            Assert.Equal("G", a2.NewValue.Gruppe);
            Assert.Equal(21, a2.NewValue.Kostenträger.Id);
            var changes = a2.Changes.ToArray();
            // There are three messages, cost center first, then name, then price; only the start
            // of the price message is checked.
            Assert.Equal(3, changes.Length);
            Assert.Equal("Die Kostenstelle wird von 100 auf 200 geändert.", changes[0]);
            Assert.Equal("Der Name wird von \"Alt\" auf \"Neu\" geändert.", changes[1]);
            Assert.StartsWith("Der Preis wird von", changes[2]);
            Assert.Empty(items[2].Changes);

            var added = items[3];
            // An added article has Id 0, which SaveArtikel takes as a new article, and its cost
            // object comes from the imported number K1.
            Assert.Equal(0, added.NewValue.Id);
            Assert.Equal("K1", added.NewValue.Kostenträger.Nummer);
            // A removed article has no new value.
            Assert.Null(items[4].NewValue);
        }

        [Fact]
        public void The_summary_names_the_count_of_each_action()
        {
            // A count of one is written as a word; for None it is capitalised, for Add it is not.
            Assert.Equal("Ein Artikel ist bereits auf dem aktuellen Stand", MainWindowViewModel.ChangeItemsToString(ChangeType.None, 1));
            Assert.Equal("3 Artikel sind bereits auf dem aktuellen Stand", MainWindowViewModel.ChangeItemsToString(ChangeType.None, 3));
            Assert.Equal("ein Artikel wird hinzugefügt", MainWindowViewModel.ChangeItemsToString(ChangeType.Add, 1));
            Assert.Equal("2 Artikel werden wiederhergestellt", MainWindowViewModel.ChangeItemsToString(ChangeType.RestoreAndChange, 2));
            // A count of zero gives null rather than a phrase.
            Assert.Null(MainWindowViewModel.ChangeItemsToString(ChangeType.Remove, 0));
        }
    }
}
