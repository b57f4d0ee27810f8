/*
 * Holds one imported article row whose KArtNr, KStNr and KTrNr the validator looks up among
 * Kostenart, Kostenstelle and Kostenträger entries.
 */
namespace Artikelstammabgleich
{
    internal class ArtikelInfo
    {
        public string Nummer { get; set; }

        public string Name { get; set; }

        public string KArtNr { get; set; }

        public string KStNr { get; set; }

        public string KTrNr { get; set; }

        public bool Gebührenpflichtig { get; set; }

        public decimal Preis { get; set; }
    }
}
