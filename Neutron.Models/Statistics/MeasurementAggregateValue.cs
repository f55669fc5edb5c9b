using System;

namespace Neutron.Models.Statistics;

/// <summary>
/// Statistics of the measurement values of one time bucket; a statistic that was not computed stays null.
/// </summary>
public record MeasurementAggregateValue(
    double? Median,
    double? Min,
    double? Max,
    double? Stddev,
    long Count,
    double? Mean,
    double? Sum,
    double? FirstQuartile,
    double? ThirdQuartile,
    double? LastValue,
    DateTime? LastTimestamp,
    double? GapDuration,
    double? WorstGap,
    double? SumGapDurations) : IDataValue;
