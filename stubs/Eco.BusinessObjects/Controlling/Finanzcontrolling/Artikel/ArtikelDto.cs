// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;
using System;
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel
{
    [DataContract]
    public class ArtikelDto
    {
        /// <summary>
        /// 0 for an article that is not stored yet.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Nummer { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Beschreibung { get; set; }

        [DataMember]
        public string Gruppe { get; set; }

        [DataMember]
        public decimal Preis { get; set; }

        [DataMember]
        public KostenartListDto Kostenart { get; set; }

        [DataMember]
        public KostenstelleListDto Kostenstelle { get; set; }

        [DataMember]
        public KostenträgerListDto Kostenträger { get; set; }

        [DataMember]
        public DateTime? ModifiedAt { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Set while the article is deleted; null for a live article.
        /// </summary>
        [DataMember]
        public DateTime? DeletedAt { get; set; }
    }
}
