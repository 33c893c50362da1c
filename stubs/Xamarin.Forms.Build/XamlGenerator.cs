// Stand-in for Xamarin.Forms' XamlG build step, which no registry here serves: generates InitializeComponent and named fields from each XAML.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Build
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string ClrPrefix = "clr-namespace:";

        static readonly XName ClassAttribute = XName.Get("Class", XamlNamespace);
        static readonly XName NameAttribute = XName.Get("Name", XamlNamespace);

        static readonly HashSet<string> TemplateElements = new HashSet<string>
        {
            "DataTemplate",
            "Style",
            "VisualStateGroup",
            "VisualStateGroupList",
            "VisualState",
            "VisualStateManager.VisualStateGroups",
        };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var pages = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((file, token) => Parse(file.Path, file.GetText(token)))
                .Where(page => page != null)
                .Collect();

            context.RegisterSourceOutput(pages.Combine(context.CompilationProvider), (spc, pair) => Emit(spc, pair.Left, pair.Right));
        }

        static XamlPage Parse(string path, SourceText text)
        {
            if (text == null)
            {
                return null;
            }

            XDocument doc;
            try
            {
                doc = XDocument.Parse(text.ToString());
            }
            catch (Exception)
            {
                return null;
            }

            var root = doc.Root;
            var className = (string)root?.Attribute(ClassAttribute);
            if (string.IsNullOrWhiteSpace(className))
            {
                return null;
            }

            var page = new XamlPage
            {
                Path = path,
                ClassName = className.Trim(),
                IsResourceDictionary = root.Name.LocalName == "ResourceDictionary",
            };

            foreach (var element in root.DescendantsAndSelf())
            {
                var name = (string)element.Attribute(NameAttribute);
                if (string.IsNullOrWhiteSpace(name) || IsInsideTemplate(element))
                {
                    continue;
                }

                name = name.Trim();
                if (page.Fields.Any(f => f.Name == name))
                {
                    continue;
                }

                page.Fields.Add(new XamlField
                {
                    Name = name,
                    XmlNamespace = element.Name.NamespaceName,
                    LocalName = element.Name.LocalName,
                });
            }

            return page;
        }

        static bool IsInsideTemplate(XElement element)
        {
            foreach (var ancestor in element.Ancestors())
            {
                if (TemplateElements.Contains(ancestor.Name.LocalName))
                {
                    return true;
                }
            }
            return false;
        }

        static void Emit(SourceProductionContext context, ImmutableArray<XamlPage> pages, Compilation compilation)
        {
            var done = new HashSet<string>();
            foreach (var page in pages.OrderBy(p => p.Path, StringComparer.Ordinal))
            {
                context.CancellationToken.ThrowIfCancellationRequested();

                if (!done.Add(page.ClassName))
                {
                    continue;
                }

                var type = compilation.GetTypeByMetadataName(page.ClassName);
                if (type == null || !type.Locations.Any(l => l.IsInSource))
                {
                    continue;
                }

                var handWritten = type.GetMembers("InitializeComponent")
                    .OfType<IMethodSymbol>()
                    .Any(m => m.Parameters.Length == 0);
                if (handWritten)
                {
                    continue;
                }

                context.AddSource(page.ClassName + ".xaml.g.cs", SourceText.From(Generate(page, type, compilation), Encoding.UTF8));
            }
        }

        static string Generate(XamlPage page, INamedTypeSymbol type, Compilation compilation)
        {
            var fields = new List<KeyValuePair<string, string>>();
            if (!page.IsResourceDictionary)
            {
                foreach (var field in page.Fields)
                {
                    if (type.GetMembers(field.Name).Length > 0)
                    {
                        continue;
                    }

                    var fieldType = ResolveType(field, compilation);
                    if (fieldType == null)
                    {
                        continue;
                    }

                    fields.Add(new KeyValuePair<string, string>(Identifier(field.Name), fieldType));
                }
            }

            var ns = type.ContainingNamespace.IsGlobalNamespace ? null : type.ContainingNamespace.ToDisplayString();
            var indent = ns == null ? "" : "    ";
            var typeName = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);

            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated />");
            sb.AppendLine("#pragma warning disable");
            if (ns != null)
            {
                sb.AppendLine("namespace " + ns);
                sb.AppendLine("{");
            }
            sb.AppendLine(indent + "partial class " + Identifier(type.Name));
            sb.AppendLine(indent + "{");
            foreach (var field in fields)
            {
                sb.AppendLine(indent + "    private " + field.Value + " " + field.Key + ";");
            }
            if (fields.Count > 0)
            {
                sb.AppendLine();
            }
            sb.AppendLine(indent + "    private void InitializeComponent()");
            sb.AppendLine(indent + "    {");
            sb.AppendLine(indent + "        global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(" + typeName + "));");
            foreach (var field in fields)
            {
                sb.AppendLine(indent + "        " + field.Key + " = this.FindByName<" + field.Value + ">(\"" + field.Key.TrimStart('@') + "\");");
            }
            sb.AppendLine(indent + "    }");
            sb.AppendLine(indent + "}");
            if (ns != null)
            {
                sb.AppendLine("}");
            }
            return sb.ToString();
        }

        static string ResolveType(XamlField field, Compilation compilation)
        {
            var candidates = new List<string>();
            if (field.XmlNamespace == FormsNamespace)
            {
                candidates.Add("Xamarin.Forms");
            }
            else if (field.XmlNamespace.StartsWith(ClrPrefix, StringComparison.Ordinal))
            {
                var clr = field.XmlNamespace.Substring(ClrPrefix.Length);
                var semicolon = clr.IndexOf(';');
                if (semicolon >= 0)
                {
                    clr = clr.Substring(0, semicolon);
                }
                candidates.Add(clr.Trim());
            }
            else
            {
                candidates.AddRange(XmlnsDefinitions(field.XmlNamespace, compilation));
            }

            foreach (var clr in candidates)
            {
                var symbol = compilation.GetTypeByMetadataName(clr + "." + field.LocalName);
                if (symbol != null)
                {
                    return symbol.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                }
            }

            if (candidates.Count == 0)
            {
                return null;
            }
            return "global::" + candidates[0] + "." + field.LocalName;
        }

        // A URI xmlns other than the Forms one (e.g. the toolkit's) names its CLR namespaces through XmlnsDefinition attributes.
        static IEnumerable<string> XmlnsDefinitions(string xmlNamespace, Compilation compilation)
        {
            var assemblies = new List<IAssemblySymbol> { compilation.Assembly };
            assemblies.AddRange(compilation.SourceModule.ReferencedAssemblySymbols);
            foreach (var assembly in assemblies)
            {
                foreach (var attribute in assembly.GetAttributes())
                {
                    if (attribute.AttributeClass?.Name != "XmlnsDefinitionAttribute" || attribute.ConstructorArguments.Length < 2)
                    {
                        continue;
                    }
                    if ((attribute.ConstructorArguments[0].Value as string) == xmlNamespace && attribute.ConstructorArguments[1].Value is string clr)
                    {
                        yield return clr;
                    }
                }
            }
        }

        static string Identifier(string name)
        {
            return SyntaxFacts.GetKeywordKind(name) != SyntaxKind.None ? "@" + name : name;
        }

        sealed class XamlPage
        {
            public string Path;
            public string ClassName;
            public bool IsResourceDictionary;
            public List<XamlField> Fields = new List<XamlField>();
        }

        sealed class XamlField
        {
            public string Name;
            public string XmlNamespace;
            public string LocalName;
        }
    }
}
