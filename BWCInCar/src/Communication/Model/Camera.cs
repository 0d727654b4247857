namespace BWC.In.Car.Communication.Model;

/// <summary>
/// Camera
/// </summary>
public class Camera
{
    /// <summary>
    /// Camera Id
    /// </summary>
    public CameraId CameraId { get; set; } = null!;
}
