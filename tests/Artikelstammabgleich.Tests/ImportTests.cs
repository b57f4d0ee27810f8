/*
 * Reads a small article list in XML through XmlReader and checks each imported article with the
 * test master data's validator. From A2 on, each row breaks one or two rules, and the test asserts
 * the exact error codes each article gets, along with the name, type flag and price read for the
 * first one.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Artikelstammabgleich.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Konto holds the cost type number, and Basispreis holds the price with a dot as decimal
        /// separator, so 12.50 reads as 12.50m.
        /// </summary>
        private const string ArticleList = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Artikelliste>
  <Artikel Artikelnummer=""A1"" Bezeichnung=""Kopie "" Zusatzbezeichnung="" farbig"" Artikeltyp=""GE"" Konto=""4000"" Kostenstelle=""100"" Kostentraeger="""" Basispreis=""12.50"" />
  <Artikel Artikelnummer=""A2"" Bezeichnung=""Ohne Konto"" Artikeltyp=""fr"" Kostenstelle=""100"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A3"" Bezeichnung=""Unbekannt"" Artikeltyp=""fr"" Konto=""9999"" Kostenstelle=""555"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A4"" Bezeichnung=""Ohne Planung"" Artikeltyp=""fr"" Konto=""4100"" Kostenstelle=""900"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A5"" Bezeichnung=""Gelöscht"" Artikeltyp=""fr"" Konto=""4200"" Kostenstelle=""100"" Kostentraeger=""K1"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A6"" Bezeichnung=""Keine Relevanz"" Artikeltyp=""fr"" Konto=""4300"" Kostenstelle=""100"" Kostentraeger=""K1"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A7"" Bezeichnung=""Unbekannter KTr"" Artikeltyp=""fr"" Konto=""4000"" Kostenstelle=""100"" Kostentraeger=""K7"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A8"" Bezeichnung=""Gelöschter KTr"" Artikeltyp=""fr"" Konto=""4000"" Kostenstelle=""100"" Kostentraeger=""K9"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A9"" Bezeichnung=""KTr fehlt"" Artikeltyp=""fr"" Konto=""4400"" Kostenstelle=""100"" Basispreis=""1"" />
  <Artikel Artikelnummer=""A10"" Bezeichnung=""Ohne Kostenstelle"" Artikeltyp=""fr"" Konto=""4000"" Basispreis=""1"" />
</Artikelliste>";

        [Fact]
        public void Reading_and_checking_an_article_list_gives_each_rule_its_error_code()
        {
            var validator = MasterData.CreateValidator();
            ArtikelInfo[] artikels;
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(ArticleList)))
            {
                // ToArray runs inside the using block, so the reading is finished before the
                // stream is disposed.
                artikels = new XmlReader(stream).GetArtikels().ToArray();
            }

            // An article without a cost center is dropped before it is checked.
            Assert.DoesNotContain(artikels, a => a.Nummer == "A10");

            var first = artikels[0];
            // Bezeichnung "Kopie " and Zusatzbezeichnung " farbig" give "Kopie farbig", so the two
            // spaces at the seam become one.
            Assert.Equal("Kopie farbig", first.Name);
            // Artikeltyp GE gives Gebührenpflichtig true.
            Assert.True(first.Gebührenpflichtig);
            Assert.Equal(12.50m, first.Preis);

            var codes = artikels.ToDictionary(a => a.Nummer, a => validator.GetArtikelInfoErrors(a).Select(e => e.Code).ToArray());
            // A1 passes with an empty Kostentraeger attribute.
            Assert.Empty(codes["A1"]);
            Assert.Equal(new[] { 1 }, codes["A2"]);
            // One article can break several rules and gets every code, in this order: A3 gets 2
            // and 6.
            Assert.Equal(new[] { 2, 6 }, codes["A3"]);
            Assert.Equal(new[] { 3, 7 }, codes["A4"]);
            Assert.Equal(new[] { 4 }, codes["A5"]);
            Assert.Equal(new[] { 8 }, codes["A6"]);
            Assert.Equal(new[] { 9 }, codes["A7"]);
            Assert.Equal(new[] { 10 }, codes["A8"]);
            Assert.Equal(new[] { 11 }, codes["A9"]);

            // The message names the number that was not found; A3's first error is the one for
            // cost type 9999.
            Assert.Equal("Die Kostenart 9999 wurde nicht gefunden.", validator.GetArtikelInfoErrors(artikels[2]).First().Message);
        }
    }
}
