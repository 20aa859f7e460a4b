/*
 * Contract for fetching images as streams by number, by name, as a mandant logo or as a customer
 * logo; ImageService returns null when the server answers 404.
 */
namespace Trauringservice.Client.Services.Image;

public interface IImageService
{
    Task<Stream?> GetImageByNrAsync(int mand, string size, int bildnr, CancellationToken cancellationToken = default);
    Task<Stream?> GetImageByNameAsync(int mand, string size, string bildname, CancellationToken cancellationToken = default);
    Task<Stream?> GetLogoByMandantAsync(int mand, CancellationToken cancellationToken = default);
    Task<Stream?> GetCustomerLogoAsync(int mand, int kdnr, CancellationToken cancellationToken = default);
}
