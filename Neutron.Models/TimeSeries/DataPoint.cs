/*
 * Generic pair of a timestamp and a value, exposed through IDataPoint.
 */
using System;

namespace Neutron.Models.TimeSeries;

public record DataPoint<T>(DateTime Timestamp, T Value) : IDataPoint;
