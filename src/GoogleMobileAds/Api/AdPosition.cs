/*
 * Places a banner at one of six screen edges or corners, or in the center.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// AdPosition specifies the banner position.
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    }
}
