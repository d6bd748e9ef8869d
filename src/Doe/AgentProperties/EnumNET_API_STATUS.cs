/*
 * Status codes from service control calls, each with a display name. Member values equal the
 * numeric codes, so a returned integer casts straight to its member. An unlisted code becomes an
 * unnamed value.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    /// <summary>
    /// The NetServiceControlToAdml return values.
    /// </summary>
    public enum EnumNET_API_STATUS
    {
        [GlobalizedName("Success")]
        NERR_Success = 0,
        [GlobalizedName("Access Denied")]
        ERROR_ACCESS_DENIED = 5,
        [GlobalizedName("Invalid Parameter")]
        ERROR_INVALID_PARAMETER = 87,
        [GlobalizedName("Not Supported")]
        ERROR_NOT_SUPPORTED = 50,
        [GlobalizedName("Network Error")]
        NERR_NetworkError = 2136,
        [GlobalizedName("Name Not Found")]
        NERR_NameNotFound = 2273,
    }
}
