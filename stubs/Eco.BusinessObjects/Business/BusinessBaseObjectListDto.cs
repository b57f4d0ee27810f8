// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Business
{
    [DataContract]
    public class BusinessBaseObjectListDto
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Nummer { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
