// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using System.Runtime.Serialization;

namespace Eco.BusinessObjects.Business.Kostenart
{
    /// <summary>
    /// The program reads only this assembly's version through this type.
    /// </summary>
    [DataContract]
    public class KostenartDto : KostenartListDto
    {
    }
}
