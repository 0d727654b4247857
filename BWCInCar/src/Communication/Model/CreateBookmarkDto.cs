namespace BWC.In.Car.Communication.Model;

/// <summary>
/// Create Bookmark
/// </summary>
public class CreateBookmarkDto
{
    /// <summary>
    /// Camera Id
    /// </summary>
    public CameraId CameraId { get; set; } = null!;
    /// <summary>
    /// Bookmark Name
    /// </summary>
    public string? Name { get; set; }
}
