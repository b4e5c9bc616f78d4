/*
 * Features a session can activate; ContactActivity checks DamageService and MobilityService to
 * decide which cards to show.
 */
namespace norsaFen.Shared.Runtime
{
    public enum Feature
    {
        Consumption,
        DamageService,
        MobilityService,
        VehicleUsage,
    }
}
