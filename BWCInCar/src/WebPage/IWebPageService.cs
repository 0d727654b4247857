/*
 * Adds web pages asynchronously, with cancellation through the token.
 */
using BWC.In.Car.Communication;
using BWC.In.Car.WebPage.Model;

namespace BWC.In.Car.WebPage
{
    public interface IWebPageService
    {
        Task AddWebPagesAsync(CancellationToken ct);
    }
}
