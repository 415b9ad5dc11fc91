/*
 * Meeting note editor that turns its FlowDocument into simple HTML. GetDocument walks the
 * top-level blocks and writes each one as a p element. For paragraphs, AppendInlines recurses
 * through nested spans so that b, i and u tags wrap each run's text. All text is HTML-encoded.
 * Clear empties the document, after which GetDocument returns an empty string.
 */
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace _3DMeetingBar.UI.UserControls.Views.MeetingBar
{
    /// <summary>
    /// 会议备注编辑(粗体、斜体、下划线), 内容以 HTML 给出
    /// </summary>
    public partial class RichTextBoxUc : UserControl
    {
        public RichTextBoxUc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 备注的 HTML: 每段一个 p
        /// </summary>
        internal string GetDocument()
        {
            var html = new StringBuilder();
            foreach (var block in DocumentRichTextBox.Document.Blocks)
            {
                var paragraph = block as Paragraph;
                // Blocks that are not paragraphs, such as lists or tables, keep only their plain
                // text, encoded and wrapped in one p.
                if (paragraph == null)
                {
                    html.Append("<p>").Append(WebUtility.HtmlEncode(new TextRange(block.ContentStart, block.ContentEnd).Text)).Append("</p>");
                    continue;
                }
                html.Append("<p>");
                AppendInlines(html, paragraph.Inlines, false);
                html.Append("</p>");
            }
            return html.ToString();
        }

        private static void AppendInlines(StringBuilder html, InlineCollection inlines, bool underlined)
        {
            foreach (var inline in inlines)
            {
                // A line break carries no text and becomes a br element before any formatting is
                // checked.
                if (inline is LineBreak)
                {
                    html.Append("<br/>");
                    continue;
                }
                bool bold = inline.FontWeight == FontWeights.Bold;
                bool italic = inline.FontStyle == FontStyles.Italic;
                // 粗体、斜体随父项继承, 下划线不继承, 由父项传下
                bool underline = underlined || (inline.TextDecorations != null && inline.TextDecorations.Count > 0);
                var span = inline as Span;
                var run = inline as Run;
                // 样式写在最内层的文字上
                if (span != null)
                {
                    AppendInlines(html, span.Inlines, underline);
                    continue;
                }
                // Inlines that are neither a span, a run nor a line break add nothing.
                if (run == null) continue;
                // Example: a bold, underlined run with text x<y becomes <b><u>x&lt;y</u></b>. Tags
                // close in reverse order, so they always nest properly.
                if (bold) html.Append("<b>");
                if (italic) html.Append("<i>");
                if (underline) html.Append("<u>");
                html.Append(WebUtility.HtmlEncode(run.Text));
                if (underline) html.Append("</u>");
                if (italic) html.Append("</i>");
                if (bold) html.Append("</b>");
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        internal void Clear()
        {
            DocumentRichTextBox.Document.Blocks.Clear();
        }
    }
}
