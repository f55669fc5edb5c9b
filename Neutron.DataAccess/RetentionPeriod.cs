namespace Neutron.DataAccess;

/// <summary>
/// Days after which measurements and text data have been dropped
/// </summary>
public record RetentionPeriod(
    double RawDropAfterDays,
    double MinuteAggDropAfterDays,
    double HalfHourAggDropAfterDays);
