namespace BWC.In.Car.Communication.Model;

/// <summary>
/// Gets Camera name
/// </summary>
public class CameraProperties
{
    /// <summary>
    /// Gets or sets the Model.
    /// </summary>
    public string? Model { get; set; }

    /// <summary>
    /// Gets or sets the MacAddress.
    /// </summary>
    public string? MacAddress { get; set; }
    /// <summary>
    /// Gets or sets the Name
    /// </summary>
    public string? Name { get; set; }
}
