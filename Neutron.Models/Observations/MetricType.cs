/*
 * Five metric kinds; no member has an explicit value, so they number 0 to 4 in order.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using System.Dynamic;

namespace Neutron.Models.Observations;

public enum MetricType
{
    Measurement,
    Classification,
    Identification,
    Event,
    Image
}
