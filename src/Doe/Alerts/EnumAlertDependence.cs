/*
 * Two alert conditions, error number or severity, each with a display name.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    public enum EnumAlertDependence
    {
        [GlobalizedName("Error Number")]
        ErrorNumber,

        [GlobalizedName("Severity")]
        Severity,
    }
}
