// Stand-in for Mono.Xml.SecurityParser, the XML reader that ships in Unity's runtime: LoadXml
// parses a document, ToXml gives it as a System.Security.SecurityElement tree (tags, attributes,
// text, children). Built on System.Xml.
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        SecurityElement root;

        public void LoadXml(string xml)
        {
            root = null;
            var stack = new System.Collections.Generic.Stack<SecurityElement>();
            var settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore };
            using var reader = XmlReader.Create(new StringReader(xml), settings);
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var el = new SecurityElement(reader.Name);
                        bool empty = reader.IsEmptyElement;
                        if (reader.HasAttributes)
                            while (reader.MoveToNextAttribute()) el.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
                        if (stack.Count > 0) stack.Peek().AddChild(el); else root = el;
                        if (!empty) stack.Push(el);
                        break;
                    case XmlNodeType.EndElement:
                        stack.Pop();
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        if (stack.Count > 0) stack.Peek().Text = SecurityElement.Escape(reader.Value);
                        break;
                }
            }
        }

        public SecurityElement ToXml() => root;
    }
}
