// Stand-in for the server behind IEcoService: keeps the master data and the stored articles in
// memory, read from EcoServerData.xml at start; nothing is written back to the file.
using Eco.BusinessObjects;
using Eco.BusinessObjects.Business;
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;
using Eco.BusinessObjects.Common;
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;

namespace EcoServer
{
    /// <summary>
    /// One instance serves all calls, one call at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class EcoService : IEcoService
    {
        private readonly List<KostenartPreviewDto> kostenarts;
        private readonly List<KostenstellePreviewDto> kostenstelles;
        private readonly List<KostenträgerPreviewDto> kostenträgers;
        private readonly List<ArtikelDto> artikels;

        public EcoService(string dataPath)
        {
            XElement data = XDocument.Load(dataPath).Root;

            kostenarts = data.Elements("Kostenart").Select(e => new KostenartPreviewDto
            {
                Id = (int)e.Attribute("Id"),
                Nummer = (string)e.Attribute("Nummer"),
                Name = (string)e.Attribute("Name"),
                IsDeleted = (bool?)e.Attribute("IsDeleted") ?? false,
                Artikelplanung = (bool?)e.Attribute("Artikelplanung") ?? false,
                Kostenträgerrelevanz = (Kostenträgerrelevanz)Enum.Parse(typeof(Kostenträgerrelevanz), (string)e.Attribute("Kostenträgerrelevanz") ?? nameof(Kostenträgerrelevanz.Keine)),
            }).ToList();
            kostenstelles = data.Elements("Kostenstelle").Select(e => new KostenstellePreviewDto
            {
                Id = (int)e.Attribute("Id"),
                Nummer = (string)e.Attribute("Nummer"),
                Name = (string)e.Attribute("Name"),
                IsDeleted = (bool?)e.Attribute("IsDeleted") ?? false,
            }).ToList();
            kostenträgers = data.Elements("Kostenträger").Select(e => new KostenträgerPreviewDto
            {
                Id = (int)e.Attribute("Id"),
                Nummer = (string)e.Attribute("Nummer"),
                Name = (string)e.Attribute("Name"),
                IsDeleted = (bool?)e.Attribute("IsDeleted") ?? false,
            }).ToList();

            // An article names its cost type, cost center and cost object by number.
            artikels = data.Elements("Artikel").Select(e => new ArtikelDto
            {
                Id = (int)e.Attribute("Id"),
                Nummer = (string)e.Attribute("Nummer"),
                Name = (string)e.Attribute("Name"),
                Beschreibung = (string)e.Attribute("Beschreibung"),
                Gruppe = (string)e.Attribute("Gruppe"),
                Preis = (decimal)e.Attribute("Preis"),
                Kostenart = Reference<KostenartListDto>(kostenarts, e.Attribute("Kostenart")),
                Kostenstelle = Reference<KostenstelleListDto>(kostenstelles, e.Attribute("Kostenstelle")),
                Kostenträger = Reference<KostenträgerListDto>(kostenträgers, e.Attribute("Kostenträger")),
                DeletedAt = (DateTime?)e.Attribute("DeletedAt"),
            }).ToList();
        }

        private static T Reference<T>(IEnumerable<BusinessBaseObjectListDto> entries, XAttribute nummer) where T : BusinessBaseObjectListDto, new()
        {
            BusinessBaseObjectListDto entry = entries.FirstOrDefault(e => e.Nummer == (string)nummer);
            return entry == null ? null : new T { Id = entry.Id, Nummer = entry.Nummer, Name = entry.Name };
        }

        private static PreviewListDto Preview<T>(IEnumerable<T> entries, Func<T, bool> isDeleted, bool includeDeleted) where T : BusinessBaseObjectListDto
        {
            return new PreviewListDto { Objects = entries.Where(e => includeDeleted || !isDeleted(e)).ToArray<BusinessBaseObjectListDto>() };
        }

        public PreviewListDto GetKostenartPreviewList(bool includeDeleted)
        {
            return Preview(kostenarts, k => k.IsDeleted, includeDeleted);
        }

        public PreviewListDto GetKostenstellePreviewList(bool includeDeleted)
        {
            return Preview(kostenstelles, k => k.IsDeleted, includeDeleted);
        }

        public PreviewListDto GetKostenträgerPreviewList(bool includeDeleted)
        {
            return Preview(kostenträgers, k => k.IsDeleted, includeDeleted);
        }

        public ArtikelstammListDto GetArtikelList(int? kostenartId, int? kostenstelleId, int? kostenträgerId, bool includeDeleted)
        {
            return new ArtikelstammListDto
            {
                Objects = artikels.Where(a => (includeDeleted || a.DeletedAt == null)
                    && (kostenartId == null || a.Kostenart?.Id == kostenartId)
                    && (kostenstelleId == null || a.Kostenstelle?.Id == kostenstelleId)
                    && (kostenträgerId == null || a.Kostenträger?.Id == kostenträgerId)).ToArray()
            };
        }

        public void SaveArtikel(ArtikelDto artikel)
        {
            if (artikel.Id == 0)
            {
                artikel.Id = artikels.Select(a => a.Id).DefaultIfEmpty().Max() + 1;
                artikels.Add(artikel);
                return;
            }

            // The caller's DeletedAt is kept, so saving a deleted article with null restores it.
            artikels[IndexOf(artikel.Id)] = artikel;
        }

        public void DeleteArtikel(int id)
        {
            artikels[IndexOf(id)].DeletedAt = DateTime.Now;
        }

        private int IndexOf(int id)
        {
            int index = artikels.FindIndex(a => a.Id == id);
            if (index < 0)
            {
                throw new FaultException($"Der Artikel mit der Id {id} wurde nicht gefunden.");
            }

            return index;
        }
    }
}
