/*
 * Checks imported article rows against Kostenart, Kostenstelle and Kostenträger lookups and turns
 * the rows into change items against stored articles. The constructor indexes the three lookup
 * sequences by Nummer once, and GetArtikelInfoErrors and GetNewValue both read these dictionaries.
 * GetChangeItems matches each row to a stored article by Nummer, builds the target article through
 * GetNewValue and appends removals for stored articles the import lacks.
 */
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artikelstammabgleich
{
    internal class ArtikelInfoValidator
    {
        private readonly IDictionary<string, KostenartPreviewDto> kostenarts;
        private readonly IDictionary<string, KostenstellePreviewDto> kostenstelles;
        private readonly IDictionary<string, KostenträgerPreviewDto> kostenträgers;

        public ArtikelInfoValidator(IEnumerable<KostenartPreviewDto> kostenarts, IEnumerable<KostenstellePreviewDto> kostenstelles, IEnumerable<KostenträgerPreviewDto> kostenträgers)
        {
            // ToDictionary throws on a duplicate or null Nummer, so each lookup sequence needs
            // unique, non-null numbers; keys compare ordinally and case-sensitively.
            this.kostenarts = (kostenarts ?? throw new ArgumentNullException(nameof(kostenarts))).ToDictionary(k => k.Nummer);
            this.kostenstelles = (kostenstelles ?? throw new ArgumentNullException(nameof(kostenstelles))).ToDictionary(k => k.Nummer);
            this.kostenträgers = (kostenträgers ?? throw new ArgumentNullException(nameof(kostenträgers))).ToDictionary(k => k.Nummer);
        }

        /// <summary>
        /// Yields errors lazily, grouped per field: the Kostenart and Kostenstelle chains each
        /// yield at most one code, while the Kostenträger part can yield 8 together with 9 or 10.
        /// Example: a row whose Kostenart exists, is deleted and has Artikelplanung off yields only
        /// 3, since planning is checked first.
        /// </summary>
        public IEnumerable<Error> GetArtikelInfoErrors(ArtikelInfo info)
        {
            Error CreateError(int code) => new Error(code, info);

            // Whitespace-only counts as missing; a number with surrounding spaces passes here but
            // fails the exact key lookup with code 2.
            if (string.IsNullOrWhiteSpace(info.KArtNr))
            {
                yield return CreateError(1);
            }
            else if (!kostenarts.TryGetValue(info.KArtNr, out var kostenArt))
            {
                yield return CreateError(2);
            }
            else if (!kostenArt.Artikelplanung)
            {
                yield return CreateError(3);
            }
            else if (kostenArt.IsDeleted)
            {
                yield return CreateError(4);
            }

            if (string.IsNullOrWhiteSpace(info.KStNr))
            {
                yield return CreateError(5);
            }
            else if (!kostenstelles.TryGetValue(info.KStNr, out var kostenStelle))
            {
                yield return CreateError(6);
            }
            else if (kostenStelle.IsDeleted)
            {
                yield return CreateError(7);
            }

            // With a KTrNr, code 8 flags a Kostenart whose relevance is Keine, independent of
            // whether the Kostenträger itself is unknown (9) or deleted (10).
            if (!string.IsNullOrWhiteSpace(info.KTrNr))
            {
                // A missing KArtNr (already error 1) is skipped, as TryGetValue throws on null.
                if (info.KArtNr != null && kostenarts.TryGetValue(info.KArtNr, out var kostenArt2) && kostenArt2.Kostenträgerrelevanz == Kostenträgerrelevanz.Keine)
                {
                    yield return CreateError(8);
                }

                if (!kostenträgers.TryGetValue(info.KTrNr, out var kostenTräger))
                {
                    yield return CreateError(9);
                }
                else if (kostenTräger.IsDeleted)
                {
                    yield return CreateError(10);
                }
            }
            else if (info.KArtNr != null && kostenarts.TryGetValue(info.KArtNr, out var kostenArt2) && kostenArt2.Kostenträgerrelevanz == Kostenträgerrelevanz.Pflicht)
            {
                yield return CreateError(11);
            }
        }

        /// <summary>
        /// Result lists imported rows first, in input order, then removals for stored articles
        /// absent from the import that are not deleted yet.
        /// </summary>
        public IEnumerable<ChangeItem> GetChangeItems(IEnumerable<ArtikelInfo> artikelInfos, IEnumerable<ArtikelDto> existingArtikels)
        {
            // Throws if two stored articles share a Nummer or one has a null Nummer.
            var artikels = existingArtikels.ToDictionary(a => a.Nummer);

            var changes = new List<ChangeItem>();

            // Each row becomes one item: unmatched rows start from an empty ArtikelDto, so there
            // is no stored article and ChangeItem classifies the item as Add.
            changes.AddRange(artikelInfos.Select(artikelInfo =>
            {
                if (!artikels.TryGetValue(artikelInfo.Nummer, out var artikel))
                {
                    return new ChangeItem(null, GetNewValue(new ArtikelDto(), artikelInfo));
                }

                return new ChangeItem(artikel, GetNewValue(artikel, artikelInfo));
            }));

            // Ids of existing articles matched by the import; all other stored articles that are
            // not deleted yet are scheduled for removal.
            var newIds = changes.Where(c => c.OldValue != null).Select(c => c.OldValue.Id).ToArray();

            // Example: stored A, B (deleted) and C, with an import of A and D, gives A changed or
            // unchanged, D added and C removed; B gets no item.
            foreach (var item in artikels.Where(a => !newIds.Contains(a.Value.Id) && a.Value.DeletedAt == null))
            {
                changes.Add(new ChangeItem(item.Value, null));
            }

            return changes.ToArray();
        }

        /// <summary>
        /// Builds a fresh ArtikelDto rather than editing oldValue, so ChangeItem can compare both;
        /// DeletedAt is not copied.
        /// </summary>
        private ArtikelDto GetNewValue(ArtikelDto oldValue, ArtikelInfo artikelInfo)
        {
            var artikel = new ArtikelDto
            {
                Beschreibung = oldValue.Beschreibung,
                Gruppe = oldValue.Gruppe,
                Id = oldValue.Id,
                Kostenart = oldValue.Kostenart,
                Kostenstelle = oldValue.Kostenstelle,
                Kostenträger = oldValue.Kostenträger,
                ModifiedAt = oldValue.ModifiedAt,
                ModifiedBy = oldValue.ModifiedBy,
                Name = oldValue.Name,
                Nummer = oldValue.Nummer,
                Preis = oldValue.Preis,
            };

            // A blank or unknown number keeps the stored reference instead of clearing it; the
            // same holds for Kostenstelle and Kostenträger below.
            if (!string.IsNullOrEmpty(artikelInfo.KArtNr) && kostenarts.TryGetValue(artikelInfo.KArtNr, out var kostenArt))
            {
                artikel.Kostenart = new KostenartListDto
                {
                    Id = kostenArt.Id,
                    Name = kostenArt.Name,
                    Nummer = kostenArt.Nummer
                };
            }

            if (!string.IsNullOrEmpty(artikelInfo.KStNr) && kostenstelles.TryGetValue(artikelInfo.KStNr, out var kostenStelle))
            {
                artikel.Kostenstelle = new KostenstelleListDto
                {
                    Id = kostenStelle.Id,
                    Name = kostenStelle.Name,
                    Nummer = kostenStelle.Nummer
                };
            }

            if (!string.IsNullOrEmpty(artikelInfo.KTrNr) && kostenträgers.TryGetValue(artikelInfo.KTrNr, out var kostenTräger))
            {
                artikel.Kostenträger = new KostenträgerListDto
                {
                    Id = kostenTräger.Id,
                    Name = kostenTräger.Name,
                    Nummer = kostenTräger.Nummer
                };
            }

            // Name, Nummer and Preis always come from the row, while Beschreibung and Gruppe
            // always keep their stored values.
            artikel.Name = artikelInfo.Name;
            artikel.Nummer = artikelInfo.Nummer;
            artikel.Preis = artikelInfo.Preis;

            return artikel;
        }
    }
}
