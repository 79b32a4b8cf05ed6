// Stand-in for the Winista HTML parser (not served): the lexer, parser, filters, node list and Div
// tag that 017 calls, with the parsing done by HtmlAgilityPack.
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Util;

namespace Winista.Text.HtmlParser.Lex
{
    /// <summary>Holds the HTML text to parse.</summary>
    public class Lexer
    {
        public Lexer(string html)
        {
            Html = html;
        }

        public string Html { get; }
    }
}

namespace Winista.Text.HtmlParser
{
    /// <summary>Decides whether an element is taken.</summary>
    public abstract class NodeFilter
    {
        public abstract bool Accept(HtmlNode node);
    }

    /// <summary>Parses the lexer's HTML and returns every element a filter accepts, at any depth, in document order.</summary>
    public class Parser
    {
        private readonly Lexer lexer;

        public Parser(Lexer lexer)
        {
            this.lexer = lexer;
        }

        public NodeList Parse(NodeFilter filter)
        {
            var document = new HtmlDocument();
            document.LoadHtml(lexer.Html ?? "");
            return new NodeList(document.DocumentNode.Descendants()
                .Where(n => n.NodeType == HtmlNodeType.Element && filter.Accept(n))
                .Select(n => string.Equals(n.Name, "div", StringComparison.OrdinalIgnoreCase) ? new Div(n) : new TagNode(n)));
        }
    }
}

namespace Winista.Text.HtmlParser.Filters
{
    public class AndFilter : NodeFilter
    {
        private readonly NodeFilter left, right;

        public AndFilter(NodeFilter left, NodeFilter right)
        {
            this.left = left;
            this.right = right;
        }

        public override bool Accept(HtmlNode node)
        {
            return left.Accept(node) && right.Accept(node);
        }
    }

    public class TagNameFilter : NodeFilter
    {
        private readonly string name;

        public TagNameFilter(string name)
        {
            this.name = name;
        }

        public override bool Accept(HtmlNode node)
        {
            return string.Equals(node.Name, name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Takes elements whose attribute has exactly the given value.</summary>
    public class HasAttributeFilter : NodeFilter
    {
        private readonly string name, value;

        public HasAttributeFilter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public override bool Accept(HtmlNode node)
        {
            return node.GetAttributeValue(name, null) == value;
        }
    }
}

namespace Winista.Text.HtmlParser.Util
{
    public class NodeList
    {
        private readonly List<TagNode> nodes;

        public NodeList(IEnumerable<TagNode> nodes)
        {
            this.nodes = nodes.ToList();
        }

        public int Count => nodes.Count;

        public TagNode this[int index] => nodes[index];
    }
}

namespace Winista.Text.HtmlParser.Tags
{
    /// <summary>An element of the parsed document.</summary>
    public class TagNode
    {
        protected readonly HtmlNode node;

        public TagNode(HtmlNode node)
        {
            this.node = node;
        }

        public string ToHtml() => node.OuterHtml;

        public string GetAttribute(string name) => node.GetAttributeValue(name, null);

        public string ToPlainTextString() => HtmlEntity.DeEntitize(node.InnerText);
    }

    public class Div : TagNode
    {
        public Div(HtmlNode node) : base(node)
        {
        }
    }
}
