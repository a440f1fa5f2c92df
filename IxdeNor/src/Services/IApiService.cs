/*
 * Async API for radiator collections, categories, models and manuals. Each result is wrapped in an
 * ApiResponse, and each call takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxdeNor.Models;

namespace IxdeNor.Services
{
    public interface IApiService
    {
        /// <summary>
        /// The collections are filtered by the given category and returned as a list of
        /// RadiatorCollectionBasics.
        /// </summary>
        Task<ApiResponse<List<RadiatorCollectionBasics>>> GetRadiatorCollections(RadiatorCollectionCategory category, CancellationToken cancellationToken);

        Task<ApiResponse<RadiatorCollection>> GetRadiatorCollection(string id, CancellationToken cancellationToken);

        Task<ApiResponse<RadiatorModel>> GetRadiatorModel(string id, CancellationToken cancellationToken);

        Task<ApiResponse<List<RadiatorCollectionCategory>>> GetRadiatorCollectionCategories(CancellationToken cancellationToken);

        Task<ApiResponse<Manuals>> GetManuals(CancellationToken cancellationToken);
    }
}
