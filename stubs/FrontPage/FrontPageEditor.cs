// Stand-in for Microsoft.Office.Interop.FrontPageEditor: the page document, kept as the page's
// HTML text, with the element lookups, insertion and fpquery search that the add-in calls.
namespace Microsoft.Office.Interop.FrontPageEditor
{
    using System;
    using System.Text.RegularExpressions;
    using System.Xml;

    public class SearchInfo
    {
        public string QueryContents;
    }

    /// <summary>A range of the page's HTML text.</summary>
    public class IHTMLTxtRange
    {
        public int Start, End;

        public void collapse(bool start)
        {
            if (start) End = Start; else Start = End;
        }
    }

    public class IHTMLBodyElement
    {
        internal FPHTMLDocument doc;

        // The page is searched as HTML, so the range spans the whole page.
        public IHTMLTxtRange createTextRange() => new IHTMLTxtRange { End = doc.Html.Length };
    }

    public class IHTMLElement
    {
        internal FPHTMLDocument doc;
        internal string tag;
        internal int at;

        public void insertAdjacentHTML(string where, string html)
        {
            int end = doc.Html.IndexOf("</" + tag, at, StringComparison.OrdinalIgnoreCase);
            if (where.ToLower() != "beforeend" || end < 0)
                throw new NotSupportedException(where + " " + tag);
            doc.Html = doc.Html.Insert(end, html);
        }
    }

    public class IHTMLElementCollection
    {
        internal FPHTMLDocument doc;
        internal string tag;

        public object tags(object name) => new IHTMLElementCollection { doc = doc, tag = (string)name };

        /// <summary>The index-th element with this tag, or null where there is none.</summary>
        public object item(object name, object index)
        {
            MatchCollection found = StartTags(tag).Matches(doc.Html);
            return (int)index < found.Count ? new IHTMLElement { doc = doc, tag = tag, at = found[(int)index].Index } : null;
        }

        internal static Regex StartTags(string tag) =>
            new Regex("<" + Regex.Escape(tag) + @"\b(?:[^>""']|""[^""]*""|'[^']*')*>", RegexOptions.IgnoreCase);
    }

    public interface DispFPHTMLDocument
    {
        IHTMLElementCollection all { get; }
    }

    public class FPHTMLDocument : DispFPHTMLDocument
    {
        public string Html;

        public object body => new IHTMLBodyElement { doc = this };

        public IHTMLElementCollection all => new IHTMLElementCollection { doc = this };

        /// <summary>
        /// Runs an fpquery from start (the top where it is null): finds the next element of the
        /// find tag whose rule attribute equals the rule's value, without case, and applies the
        /// replace type ('none' or 'replaceTagAndContents'). Hands what it found or put back in
        /// range; false when there is no further hit.
        /// </summary>
        public bool Find(SearchInfo info, IHTMLTxtRange start, ref object range)
        {
            XmlDocument query = new XmlDocument();
            query.LoadXml(info.QueryContents);
            XmlElement find = (XmlElement)query.SelectSingleNode("//find"), rule = (XmlElement)find.SelectSingleNode("rule");
            XmlElement replace = (XmlElement)query.SelectSingleNode("//replace");
            Regex attributes = new Regex(@"\s([^\s=>]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
            for (Match tag = IHTMLElementCollection.StartTags(find.GetAttribute("tag")).Match(Html, start?.Start ?? 0); tag.Success; tag = tag.NextMatch())
                foreach (Match a in attributes.Matches(tag.Value))
                    if (a.Groups[1].Value.Equals(rule.GetAttribute("attribute"), StringComparison.OrdinalIgnoreCase)
                        && (a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value).Equals(rule.GetAttribute("value"), StringComparison.OrdinalIgnoreCase))
                    {
                        string put = replace.GetAttribute("type") == "replaceTagAndContents" ? replace.GetAttribute("html") : tag.Value;
                        Html = Html.Remove(tag.Index, tag.Length).Insert(tag.Index, put);
                        range = new IHTMLTxtRange { Start = tag.Index, End = tag.Index + put.Length };
                        return true;
                    }
            return false;
        }
    }
}
