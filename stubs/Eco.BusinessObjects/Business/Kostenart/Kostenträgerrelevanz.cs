// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Business.Kostenart
{
    /// <summary>
    /// Whether a booking on the cost type takes a cost object: never, optionally or always.
    /// </summary>
    [DataContract]
    public enum Kostenträgerrelevanz
    {
        [EnumMember]
        Keine,

        [EnumMember]
        Optional,

        [EnumMember]
        Pflicht
    }
}
