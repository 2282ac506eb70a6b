/*
 * Declares the gender values Unknown, Male and Female for the ads API.
 */
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A set of constants specifying the possible gender values.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
