/*
 * Tells apart the two web page kinds: cameras and settings.
 */
namespace BWC.In.Car.WebPage.Model
{
    public enum WebPageType
    {
        Cameras,
        Settings
    }
}
