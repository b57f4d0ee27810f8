// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using Eco.BusinessObjects.Business;
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Common
{
    [DataContract]
    [KnownType(typeof(KostenartPreviewDto))]
    [KnownType(typeof(KostenstellePreviewDto))]
    [KnownType(typeof(KostenträgerPreviewDto))]
    public class PreviewListDto
    {
        [DataMember]
        public BusinessBaseObjectListDto[] Objects { get; set; }
    }
}
