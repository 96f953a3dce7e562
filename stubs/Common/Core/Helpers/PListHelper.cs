// Stand-in for Common.Core.Helpers.PListHelper (outside framework): working replacement, XML property lists read with System.Xml.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using PListNet.Nodes;

namespace Common.Core.Helpers
{
    public static class PListHelper
    {
        /// <summary>
        /// Reads an XML plist, either a whole plist document or a bare dict element, whose top node
        /// is a dictionary.
        /// </summary>
        public static DictionaryNode LoadDictionaryNodeFromString(string plist)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(plist);
            XmlElement root = document.DocumentElement;
            if (root.Name == "plist")
            {
                root = root.ChildNodes.OfType<XmlElement>().First();
            }

            return (DictionaryNode)ReadNode(root);
        }

        private static PNode ReadNode(XmlElement element)
        {
            switch (element.Name)
            {
                case "dict":
                    var dictionary = new DictionaryNode();
                    var children = element.ChildNodes.OfType<XmlElement>().ToList();
                    for (int i = 0; i + 1 < children.Count; i += 2)
                    {
                        dictionary[children[i].InnerText] = ReadNode(children[i + 1]);
                    }

                    return dictionary;
                case "array":
                    var array = new ArrayNode();
                    foreach (var child in element.ChildNodes.OfType<XmlElement>())
                    {
                        array.Add(ReadNode(child));
                    }

                    return array;
                case "string":
                    return new StringNode(element.InnerText);
                case "real":
                    return new RealNode(double.Parse(element.InnerText, CultureInfo.InvariantCulture));
                case "integer":
                    return new IntegerNode(long.Parse(element.InnerText, CultureInfo.InvariantCulture));
                case "true":
                case "false":
                    return new BooleanNode(element.Name == "true");
                case "date":
                    return new DateNode(DateTime.Parse(element.InnerText, CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal));
                case "data":
                    return new DataNode(Convert.FromBase64String(element.InnerText));
                default:
                    throw new FormatException($"Unknown plist element <{element.Name}>.");
            }
        }
    }
}
