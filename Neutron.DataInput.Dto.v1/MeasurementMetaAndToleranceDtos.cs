using System;

namespace Neutron.DataInput.Dto.v1
{
    /// <summary>
    /// Bounds of a measurement's value range. Both ends default to 0 and nothing here checks that
    /// Low is at most High.
    /// </summary>
    public class MeasurementRangeDto
    {
        /// <summary>
        /// Range lower value
        /// </summary>
        public double Low { get; init; }
        /// <summary>
        /// Range upper value
        /// </summary>
        public double High { get; init; }
    }
    /// <summary>
    /// Describes a measured value. Name is not marked required, so it can be left null despite its
    /// non-nullable type. Unit and Range are optional.
    /// </summary>
    public class MeasurementMetaDto
    {
        /// <summary>
        /// Human readable measurement name.
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Human readable more descriptive measurement long name or description.
        /// </summary>
        public string? Description { get; init; }
        /// <summary>
        /// Unit of the measured value e.g. (below) 10 (inch), -3 (milli), 1 (length), -2 meter
        /// </summary>
        public string? Unit { get; init; }

        /// <summary>
        /// Measurement range 
        /// </summary>
        public MeasurementRangeDto? Range { get; init; }

    }

    /// <summary>
    /// Warning and rejection limits for a measured value. Any limit left null is simply absent, and
    /// nothing here enforces any ordering among the four limits.
    /// </summary>
    public class MeasurementInputToleranceDto
    {
        /// <summary>
        /// Value below this level causes warning//yellow flag
        /// </summary>
        public double? WarningLow { get; init; }
        /// <summary>
        /// Value above this limit causes warning//yellow flag 
        /// </summary>
        public double? WarningHigh { get; init; }

        /// <summary>
        /// Value below this level cause rejection, error //red flag 
        /// </summary>
        public double? RejectLow { get; init; }
        /// <summary>
        /// Value above this limit cause rejection error /red flag
        /// </summary>
        public double? RejectHigh { get; init; }
    }
}
