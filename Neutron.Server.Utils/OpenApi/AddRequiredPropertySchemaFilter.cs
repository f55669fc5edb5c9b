/*
 * Makes every non-nullable property of a schema required, keeping any names already in the
 * required set.
 */
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Neutron.Server.Utils.OpenApi;

public class AddRequiredPropertySchemaFilter : ISchemaFilter
{
    public void Apply(OpenApiSchema schema, SchemaFilterContext context)
    {
        if (schema.Properties == null)
            return;

        foreach (var p in schema.Properties
                     .Where(x => !x.Value.Nullable && // non-nullable
                                 !schema.Required.Contains(x.Key))
                     .ToList())
            schema.Required.Add(p.Key);
    }
}
