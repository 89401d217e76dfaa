// Stands in for iTextSharp 5 and its XMLWorker: CSS files and the resolver, whose rules reach iTextSharp.LGPLv2.Core's HtmlWorker as style attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace iTextSharp.tool.xml.css
{
    public class CssFile
    {
        internal readonly string Content;

        internal CssFile(string content)
        {
            Content = content;
        }
    }

    public class CssFilesImpl
    {
        internal readonly List<CssFile> Files = new List<CssFile>();

        public void Add(CssFile css)
        {
            Files.Add(css);
        }
    }

    public class StyleAttrCSSResolver
    {
        private readonly CssFilesImpl files;

        public StyleAttrCSSResolver(CssFilesImpl files)
        {
            this.files = files;
        }

        public void AddCss(string content, string charSet, bool isPersistent)
        {
            files.Add(new CssFile(content));
        }

        /// <summary>
        /// The style of a tag with these classes: its tag rules, then its class rules, as a style
        /// attribute that HtmlWorker reads. Only plain tag, .class and tag.class selectors are matched.
        /// </summary>
        internal string StyleFor(string tag, string classes)
        {
            var selectors = new List<string> { tag.ToLowerInvariant() };
            foreach (string c in (classes ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                selectors.Add("." + c.ToLowerInvariant());
                selectors.Add(tag.ToLowerInvariant() + "." + c.ToLowerInvariant());
            }
            var style = new StringBuilder();
            foreach (CssFile file in files.Files)
            {
                foreach (Match rule in Regex.Matches(Regex.Replace(file.Content, @"/\*.*?\*/", "", RegexOptions.Singleline), @"([^{}]+)\{([^}]*)\}"))
                {
                    if (rule.Groups[1].Value.Split(',').Any(s => selectors.Contains(s.Trim().ToLowerInvariant())))
                    {
                        style.Append(rule.Groups[2].Value.Trim().TrimEnd(';')).Append(';');
                    }
                }
            }
            return style.ToString();
        }
    }
}
