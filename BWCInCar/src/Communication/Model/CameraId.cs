namespace BWC.In.Car.Communication.Model;

/// <summary>
/// Camera Id
/// </summary>
public class CameraId
{
    /// <summary>
    /// Constructor for Camera Id
    /// </summary>
    /// <param name="id"></param>
    public CameraId(string id)
    {
        Id = id;
    }

    /// <summary>
    /// Camera
    /// </summary>
    public string Id { get; set; }
}
