/*
 * Places a bookmark named "In-vehicle Bookmark" on each camera enabled for recording, sending one
 * request at a time through the ACS service.
 */
using BWC.In.Car.Camera;
using BWC.In.Car.Communication;
using BWC.In.Car.Communication.Model;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.Action.Actions;

public class BookmarkAllCamerasAction : IAction
{
    private readonly CameraListService camerasListService;
    private readonly IAcsCommunicationService acsService;
    private readonly ILogger<BookmarkAllCamerasAction> logger;

    public BookmarkAllCamerasAction(
        CameraListService camerasListService,
        IAcsCommunicationService acsService,
        ILogger<BookmarkAllCamerasAction> logger)
    {
        this.camerasListService = camerasListService;
        this.acsService = acsService;
        this.logger = logger;
    }

    public async Task ExecuteOnAsync(CancellationToken ct)
    {
        // A single DTO is reused and overwritten for each camera. Because each request is awaited
        // before the next one, every request carries its own CameraId.
        var bookmarks = new CreateBookmarkDto();

        foreach (var cameraId in camerasListService.GetEnableRecordCameras())
        {
            bookmarks.CameraId = new CameraId(cameraId);
            bookmarks.Name = "In-vehicle Bookmark";

            var success = await acsService.SetBookmarkAsync(bookmarks, ct);
            // A null reply counts as a failure. Failures are only logged and do not stop the loop.
            logger.LogInformation(success is not null ? $"Bookmark added. CameraId: {bookmarks.CameraId.Id}" : $"Failed to add bookmark. CameraId: {bookmarks.CameraId.Id}");
        }
    }
}
