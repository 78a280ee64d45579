using System;
using System.Collections.Generic;
using System.Linq;

namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// Finds the built-in property templates by name.
    /// </summary>
    public class JewelPropertyTemplateMapper
    {
        public static readonly IReadOnlyDictionary<string, IPropertyTemplate> ByName =
            JewelPropertyTemplate.All.ToDictionary(t => t.Name);

        /// <summary>
        /// The template of that name (exact, or in any letter case with IgnoreCase), else null.
        /// </summary>
        public IPropertyTemplate FindPropertyTemplate(string name, PropertyTemplateFindOptions options = null)
        {
            if (name == null)
            {
                return null;
            }

            if (ByName.TryGetValue(name, out var template) || options?.IgnoreCase != true)
            {
                return template;
            }

            return JewelPropertyTemplate.All.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
