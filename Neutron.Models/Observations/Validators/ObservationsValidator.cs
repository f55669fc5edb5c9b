/*
 * Validates an observation array by running the single-observation source ID check on every
 * element.
 */
using FluentValidation;

namespace Neutron.Models.Observations.Validators;

public class ObservationsValidator : AbstractValidator<Observation[]>
{
    public ObservationsValidator()
    {
        RuleForEach(x => x)
            .SetValidator(new ObservationValidator());
    }
}
