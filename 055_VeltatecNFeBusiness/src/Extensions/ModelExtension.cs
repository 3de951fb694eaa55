/*
 * Checks model objects against the rules in their XmlField attributes using reflection.
 * CheckAllValues walks the type's public properties and hands each value to CheckValue, which
 * appends one message per failing property to a shared StringBuilder; CheckAllValues then throws
 * once with all the messages. CheckIsNulOrEmpty instead throws at the first null or empty value it
 * is given.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Model.Attributes;
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Veltatec.NFe.Business.Extensions
{
    internal static class ModelExtension
    {
        public static void CheckIsNulOrEmpty<T>(this T property, string propertyName, string modelName)
        {
            // For a non-nullable value type this comparison is false, so only null references and
            // empty nullables fail here.
            if (property == null)
                throw new Exception($"O campo '{propertyName}' da entidade '{modelName}' não pode ser nulo ou vázio.");

            if (property is string s && string.IsNullOrEmpty(s))
                throw new Exception($"O campo '{propertyName}' da entidade '{modelName}' não pode ser nulo ou vázio.");
        }

        private static void CheckValue(StringBuilder builder, object value, PropertyInfo propertyInfo, string modelName)
        {
            // Properties without an XmlField attribute are not checked at all.
            var attribute = propertyInfo.GetAttribute<XmlFieldAttribute>();

            if (attribute == null)
                return;

            var pName = attribute.Name;

            if (attribute.Required && value == null)
            {
                builder.AppendLine($"O campo '{pName}' da entidade '{modelName}' não pode ser nulo ou vázio.");
                return;
            }

            // Only strings get length and pattern checks. The else-if chain reports just the first
            // rule a string breaks, checking required, then maximum, then minimum, then pattern.
            if (value is string s)
            {
                if (attribute.Required && string.IsNullOrEmpty(s))
                    builder.AppendLine($"O campo '{pName}' da entidade '{modelName}' não pode ser nulo ou vázio.");
                else if (attribute.MaxLength > 0 && attribute.MaxLength < s.Length)
                    builder.AppendLine($"O campo '{pName}' da entidade '{modelName}' contêm {s.Length} caractéres, está acima do máximo permitido [{attribute.MaxLength}].");
                else if (attribute.MinLength > 0 && attribute.MinLength > s.Length)
                {
                    // Singular wording is used for 0 or 1 characters, so an empty string on a
                    // non-required field with MinLength 2 produces the "contém 0 caractere"
                    // message.
                    if (s.Length > 1)
                        builder.AppendLine($"O campo '{pName}' da entidade '{modelName}' contêm {s.Length} caractéres, está abaixo do mínimo permitido [{attribute.MinLength}].");
                    else
                        builder.AppendLine($"O campo '{pName}' da entidade '{modelName}' contém {s.Length} caractere, está abaixo do mínimo permitido [{attribute.MinLength}].");
                }
                else if (!string.IsNullOrEmpty(attribute.Pattern) && !Regex.IsMatch(s, attribute.Pattern))
                {
                    builder.AppendLine($"O campo '{pName}' da entidade '{modelName}' contêm informação '{s}' não correspondente ao padrão de restriçao {attribute.Pattern}.");
                }
            }
        }

        public static void CheckAllValues<TModel>(this TModel model)
            where TModel : class
        {
            // Nested objects are checked only for null, because CheckValue does not descend into
            // them.
            var pis = model.GetType().GetProperties();
            var modelName = model.GetType().GetAttribute<XmlModelAttribute>()?.Name ?? "model";
            var builder = new StringBuilder();
            foreach (var pi in pis)
            {
                CheckValue(builder, pi.GetValue(model), pi, modelName);
            }

            // Throwing after the loop lets the caller see every failing field at once, one per
            // line.
            if (builder.Length > 0) 
                throw new Exception(builder.ToString());
        }
    }
}
