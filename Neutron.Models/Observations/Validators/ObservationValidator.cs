/*
 * Rejects any observation whose source ID is empty, reporting a fixed message through
 * FluentValidation rules.
 */
using FluentValidation;

namespace Neutron.Models.Observations.Validators;

public class ObservationValidator : AbstractValidator<Observation>
{
    public ObservationValidator()
    {
        RuleFor(x => x.SourceInfo.Id)
            .NotEmpty().WithMessage("Source ID must not be empty");
    }
}
