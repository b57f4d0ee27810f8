// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Business.Kostenart
{
    [DataContract]
    public class KostenartPreviewDto : BusinessBaseObjectListDto
    {
        [DataMember]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Whether articles may be planned on this cost type.
        /// </summary>
        [DataMember]
        public bool Artikelplanung { get; set; }

        [DataMember]
        public Kostenträgerrelevanz Kostenträgerrelevanz { get; set; }
    }
}
