// Stand-in for the client library of the server behind IEcoService: holds only what
// Artikelstammabgleich calls.
using Eco.BusinessObjects.Common;
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel;
using System.ServiceModel;

namespace Eco.BusinessObjects
{
    [ServiceContract]
    public interface IEcoService
    {
        /// <summary>
        /// The cost types, deleted ones included and marked when includeDeleted is true.
        /// </summary>
        [OperationContract]
        PreviewListDto GetKostenartPreviewList(bool includeDeleted);

        [OperationContract]
        PreviewListDto GetKostenstellePreviewList(bool includeDeleted);

        [OperationContract]
        PreviewListDto GetKostenträgerPreviewList(bool includeDeleted);

        /// <summary>
        /// The stored articles; a filter that is null does not restrict the list.
        /// </summary>
        [OperationContract]
        ArtikelstammListDto GetArtikelList(int? kostenartId, int? kostenstelleId, int? kostenträgerId, bool includeDeleted);

        /// <summary>
        /// Stores a new article (Id 0) under a new Id, or replaces the stored one with the same Id.
        /// </summary>
        [OperationContract]
        void SaveArtikel(ArtikelDto artikel);

        /// <summary>
        /// Marks the stored article as deleted.
        /// </summary>
        [OperationContract]
        void DeleteArtikel(int id);
    }
}
