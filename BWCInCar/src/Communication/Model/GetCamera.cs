namespace BWC.In.Car.Communication.Model;

/// <summary>
/// Gets cameras
/// </summary>
public class GetCamera
{
    /// <summary>
    /// Gets or sets the CameraId.
    /// </summary>
    public CameraId CameraId { get; set; } = null!;

    /// <summary>
    /// Gets or sets the Properties.
    /// </summary>
    public CameraProperties Properties { get; set; } = null!;
}
