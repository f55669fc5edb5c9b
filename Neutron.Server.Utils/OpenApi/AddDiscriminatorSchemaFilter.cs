/*
 * Adds a string "kind" discriminator to the OpenAPI schemas of one polymorphic base type and of
 * the derived types named by its JsonDerivedType attributes. The constructor reads those
 * attributes once into two lookup tables, one from discriminator to type and one the other way.
 * Apply then gives the base schema the full enum and the discriminator mapping, and gives each
 * derived schema its own value as the default.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Neutron.Server.Utils.OpenApi;

public class AddDiscriminatorSchemaFilter : ISchemaFilter
{
    private readonly Type _baseType;
    private readonly string _baseTypeName;

    /// <summary>
    /// Attributes with no discriminator are skipped. A duplicate discriminator or derived type
    /// makes Add throw, and a non-string discriminator fails the cast.
    /// </summary>
    private readonly Dictionary<string, Type> _derivedTypes;
    private readonly Dictionary<Type, string> _derivedTypeNames;

    public AddDiscriminatorSchemaFilter(Type baseType, string baseTypeName)
    {
        _derivedTypes = [];
        _derivedTypeNames = [];

        _baseType = baseType;
        _baseTypeName = baseTypeName;

        foreach (JsonDerivedTypeAttribute? attribute in _baseType.GetCustomAttributes<JsonDerivedTypeAttribute>())
        {
            if (attribute.TypeDiscriminator == null)
                continue;

            string name = (string)attribute.TypeDiscriminator;

            _derivedTypes.Add(name, attribute.DerivedType);
            _derivedTypeNames.Add(attribute.DerivedType, name);
        }
    }

    public void Apply(OpenApiSchema schema, SchemaFilterContext context)
    {
        // Schemas for unrelated types are left untouched.
        if (context.Type != _baseType && !_derivedTypeNames.ContainsKey(context.Type))
            return;

        schema.Required.Add("kind");
        // Add throws if the schema already has a "kind" property.
        schema.Properties.Add("kind", new OpenApiSchema { Type = "string" });

        if (context.Type == _baseType)
        {
            schema.Title = _baseTypeName;

            schema.Properties["kind"].Enum = _derivedTypes.Keys
                .Select(k => new OpenApiString(k)).Cast<IOpenApiAny>()
                .ToList();

            Dictionary<string, string> discriminatorMapping = new();
            foreach ((string type, Type? derivedType) in _derivedTypes)
            {
                // Example: [JsonDerivedType(typeof(Circle), "circle")] maps "circle" to
                // "#/components/schemas/Circle", using the short CLR type name.
                discriminatorMapping[type] = "#/components/schemas/" + derivedType.Name;
            }

            schema.Discriminator = new OpenApiDiscriminator { PropertyName = "kind", Mapping = discriminatorMapping };
        }
        else
        {
            // The Circle schema then gets "circle" as its default kind.
            schema.Properties["kind"].Default = new OpenApiString(_derivedTypeNames[context.Type]);
        }
    }
}
