// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel
{
    [DataContract]
    public class ArtikelstammListDto
    {
        [DataMember]
        public ArtikelDto[] Objects { get; set; }
    }
}
