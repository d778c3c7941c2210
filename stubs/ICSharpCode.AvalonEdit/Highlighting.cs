// Stand-in for AvalonEdit: its highlighting names, written for this program's calls; only the members
// this program calls. A definition carries only its name: colouring is a renderer's work and is left out.
using System;
using System.ComponentModel;
using System.Globalization;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>A named syntax highlighting.</summary>
    [TypeConverter(typeof(HighlightingDefinitionTypeConverter))]
    public interface IHighlightingDefinition
    {
        /// <summary>The name of the highlighting, e.g. "C#".</summary>
        string Name { get; }
    }

    /// <summary>Hands out highlighting definitions by name.</summary>
    public sealed class HighlightingManager
    {
        private static readonly HighlightingManager instance = new HighlightingManager();

        private HighlightingManager()
        {
        }

        /// <summary>The one manager.</summary>
        public static HighlightingManager Instance
        {
            get { return instance; }
        }

        /// <summary>Returns the definition with the given name.</summary>
        public IHighlightingDefinition GetDefinition(string name)
        {
            return new Definition(name);
        }

        private sealed class Definition : IHighlightingDefinition
        {
            public Definition(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }

    /// <summary>Converts a name such as "C#" to its definition through HighlightingManager.</summary>
    public sealed class HighlightingDefinitionTypeConverter : TypeConverter
    {
        /// <summary>Text can be converted.</summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>Looks the name up in HighlightingManager.Instance.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            return name != null ? HighlightingManager.Instance.GetDefinition(name) : base.ConvertFrom(context, culture, value);
        }
    }
}
