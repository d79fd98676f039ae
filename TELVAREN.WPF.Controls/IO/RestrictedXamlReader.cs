using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xaml;
using System.Xml;
using XamlParseException = System.Windows.Markup.XamlParseException;
using WpfXamlReader = System.Windows.Markup.XamlReader;

namespace TELVAREN.WPF.Controls.IO
{
    /// <summary>
    /// Parses XAML that comes from outside (a shared file, a remote peer) once it holds nothing that runs code or
    /// loads further XAML: no type that calls methods or loads assemblies, no x:FactoryMethod or x:Arguments and no
    /// ResourceDictionary.Source. What XamlWriter writes holds none of them.
    /// </summary>
    public static class RestrictedXamlReader
    {
        private static readonly string[] RefusedTypes =
        {
            "System.Windows.Data.ObjectDataProvider",
            "System.Configuration.Install.AssemblyInstaller",
            "System.Activities.Presentation.WorkflowDesigner",
            "System.Windows.Forms.BindingSource"
        };

        public static object Parse(string xaml)
        {
            using (var reader = new XamlXmlReader(XmlReader.Create(new StringReader(xaml)), WpfXamlReader.GetWpfSchemaContext()))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XamlNodeType.StartObject && IsRefused(reader.Type.UnderlyingType))
                    {
                        throw new XamlParseException("Type not allowed: " + reader.Type.UnderlyingType.FullName);
                    }
                    if (reader.NodeType == XamlNodeType.StartMember && IsRefused(reader.Member))
                    {
                        throw new XamlParseException("Member not allowed: " + reader.Member.Name);
                    }
                }
            }
            return WpfXamlReader.Parse(xaml);
        }

        private static bool IsRefused(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                if (RefusedTypes.Contains(type.FullName))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsRefused(XamlMember member)
        {
            if (member.IsDirective)
            {
                return member.Name == "FactoryMethod" || member.Name == "Arguments";
            }
            Type owner = member.DeclaringType?.UnderlyingType;
            return member.Name == "Source" && owner != null && typeof(ResourceDictionary).IsAssignableFrom(owner);
        }
    }
}
