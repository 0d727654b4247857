namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// Representing the icon of a web page within the web client.
/// </summary>
public class IconDto
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public IconDto(
        string? svgData,
        string? placeHolderColor,
        bool useDefault
    )
    {
        SvgData = svgData;
        PlaceHolderColor = placeHolderColor;
        UseDefault = useDefault;
    }

    /// <summary>
    /// Gets the relevant SVG data. I.e. in empty default CSS circle w/ first character in displayname.
    /// </summary>
    public string? SvgData { get; }

    /// <summary>
    /// Gets the placeholder color of the CSS circle background.
    /// </summary>
    public string? PlaceHolderColor { get; }

    /// <summary>
    /// Gets the Default value which can be used if no custom icon need to be applied.
    /// </summary>
    public bool UseDefault { get; }
}
