// Stand-in for MvvmCross: reading the MvxBind attribute of layout XML into binding descriptions.
using System;
using System.Collections.Generic;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Platforms.Android.Binding.Attributes
{
    /// <summary>Parses MvxBind text: "Target Source.Path, Converter=Name, ConverterParameter=x, FallbackValue=y, Mode=TwoWay; ...".</summary>
    public static class MvxBindingTextParser
    {
        public static IEnumerable<MvxBindingDescription> Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                yield break;
            foreach (var part in text.Split(';'))
            {
                var trimmed = part.Trim();
                if (trimmed.Length == 0)
                    continue;
                // A comma or semicolon inside a quoted value splits the text here, unlike
                // MvvmCross's own binding parser, which reads a quoted value whole.
                var pieces = trimmed.Split(',');
                var head = pieces[0].Trim();
                var space = head.IndexOf(' ');
                var description = new MvxBindingDescription
                {
                    TargetName = space < 0 ? head : head.Substring(0, space),
                    SourcePath = space < 0 ? string.Empty : head.Substring(space + 1).Trim()
                };
                if (description.SourcePath == ".")
                    description.SourcePath = string.Empty;
                for (var i = 1; i < pieces.Length; i++)
                {
                    var option = pieces[i].Split(new[] { '=' }, 2);
                    if (option.Length != 2)
                        continue;
                    var value = option[1].Trim().Trim('\'', '"');
                    switch (option[0].Trim())
                    {
                        case "Converter":
                            description.ConverterName = value;
                            break;
                        case "ConverterParameter":
                            description.ConverterParameter = value;
                            break;
                        case "FallbackValue":
                            description.FallbackValue = value;
                            description.HasFallbackValue = true;
                            break;
                        case "CommandParameter":
                            description.CommandParameter = value;
                            description.HasCommandParameter = true;
                            break;
                        case "Mode":
                            if (Enum.TryParse(value, true, out MvxBindingMode mode))
                                description.Mode = mode;
                            break;
                    }
                }
                yield return description;
            }
        }
    }
}
