// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Business.Kostenstelle
{
    [DataContract]
    public class KostenstelleListDto : BusinessBaseObjectListDto
    {
    }
}
