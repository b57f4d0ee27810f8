/*
 * Builds a test ArtikelInfoValidator over fixed, in-memory master data: five Kostenart entries,
 * three Kostenstelle entries and two Kostenträger entries. Every list mixes usable entries with
 * deleted ones, and the Kostenart entries also vary Artikelplanung and Kostenträgerrelevanz
 * (Keine, Optional, Pflicht).
 */
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;

namespace Artikelstammabgleich.Tests
{
    /// <summary>
    /// The validator over a small master data set with one entry for each rule.
    /// </summary>
    internal static class MasterData
    {
        /// <summary>
        /// Each call creates new arrays and DTOs, so tests that share this helper never share
        /// instances through it.
        /// </summary>
        public static ArtikelInfoValidator CreateValidator()
        {
            // The three arrays are passed in the order Kostenart, Kostenstelle, Kostenträger;
            // their Ids fall in separate ranges (1–5, 11–19, 21–29).
            return new ArtikelInfoValidator(
                new[]
                {
                    new KostenartPreviewDto { Id = 1, Nummer = "4000", Name = "Erlöse", Artikelplanung = true, Kostenträgerrelevanz = Kostenträgerrelevanz.Optional },
                    new KostenartPreviewDto { Id = 2, Nummer = "4100", Name = "Ohne Planung", Kostenträgerrelevanz = Kostenträgerrelevanz.Optional },
                    new KostenartPreviewDto { Id = 3, Nummer = "4200", Name = "Gelöscht", Artikelplanung = true, IsDeleted = true, Kostenträgerrelevanz = Kostenträgerrelevanz.Optional },
                    new KostenartPreviewDto { Id = 4, Nummer = "4300", Name = "Ohne Kostenträger", Artikelplanung = true, Kostenträgerrelevanz = Kostenträgerrelevanz.Keine },
                    new KostenartPreviewDto { Id = 5, Nummer = "4400", Name = "Mit Kostenträger", Artikelplanung = true, Kostenträgerrelevanz = Kostenträgerrelevanz.Pflicht },
                },
                new[]
                {
                    new KostenstellePreviewDto { Id = 11, Nummer = "100", Name = "Verwaltung" },
                    new KostenstellePreviewDto { Id = 12, Nummer = "200", Name = "Vertrieb" },
                    new KostenstellePreviewDto { Id = 19, Nummer = "900", Name = "Alt", IsDeleted = true },
                },
                new[]
                {
                    new KostenträgerPreviewDto { Id = 21, Nummer = "K1", Name = "Projekt 1" },
                    new KostenträgerPreviewDto { Id = 29, Nummer = "K9", Name = "Alt", IsDeleted = true },
                });
        }
    }
}
