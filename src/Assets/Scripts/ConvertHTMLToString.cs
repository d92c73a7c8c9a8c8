/*
 * Turns a small HTML fragment into a plain header string and a numbered plain-text body. The
 * constructor does all the work: it cuts out the text between the body tags, takes the h1 content
 * as the header, strips the listed tags, then splits on list items and numbers them.
 */
using System;
using UnityEngine;

public class ConvertHTMLToString
{
    const string BODY_TAG_START = "<body>";
    const string BODY_TAG_END = "</body>";
    const string HEADER_TAG_START = "<h1>";
    const string HEADER_TAG_END = "</h1>";
    const string NEWLINE_TAG_START = "<br>";
    const string BOLD_TAG_START = "<b>";
    const string BOLD_TAG_END = "</b>";
    const string UNDERLINE_TAG_START = "<u>";
    const string UNDERLINE_TAG_END = "</u>";
    const string INDENT_TAG_START = "<ol>";
    const string INDENT_TAG_END = "</ol>";
    const string NUM_TAG_START = "<li>";
    const string NUM_TAG_END = "</li>";

    private string _data;

    private string _header = string.Empty;
    private string _body = string.Empty;

    public ConvertHTMLToString(string htmlText)
    {
        int bodyStart = htmlText.IndexOf(BODY_TAG_START);
        int bodyEnd = htmlText.IndexOf(BODY_TAG_END);
        // Both body tags must be present and in order, since a missing tag gives -1 and Substring
        // throws. The start index includes the opening tag, which Replace then removes.
        _data = htmlText.Substring(bodyStart, bodyEnd - bodyStart).Replace(BODY_TAG_START, string.Empty);

        int headerStart = _data.IndexOf(HEADER_TAG_START);
        int headerEnd = _data.IndexOf(HEADER_TAG_END);

        // A fixed literal prefix is also stripped from the header. All tag matching is exact and
        // case-sensitive, so a tag that carries attributes is left in place.
        _header = _data.Substring(headerStart, headerEnd - headerStart).Replace(HEADER_TAG_START, string.Empty).Replace("BIG TIME - ", string.Empty);
        string temp = _data.Substring(headerEnd, _data.Length - headerEnd).Replace(HEADER_TAG_END, string.Empty);
        temp = temp.Replace(NEWLINE_TAG_START, string.Empty).Trim();
        temp = temp.Replace(INDENT_TAG_START, string.Empty).Trim();
        temp = temp.Replace(INDENT_TAG_END, string.Empty).Trim();
        temp = temp.Replace(NUM_TAG_END, string.Empty).Trim();
        temp = temp.Replace(BOLD_TAG_START, string.Empty).Trim();
        temp = temp.Replace(BOLD_TAG_END, string.Empty).Trim();
        temp = temp.Replace(UNDERLINE_TAG_START, string.Empty).Trim();
        temp = temp.Replace(UNDERLINE_TAG_END, string.Empty).Trim();

        // Example: "Intro<ol><li>A</li><li>B</li></ol>" splits into Intro, A and B, giving
        // "Intro", then "1. A" and "2. B", each after a blank line. If no text comes before the
        // first item, that item becomes the unnumbered lead.
        string[] order = temp.Split(new string[] { NUM_TAG_START }, StringSplitOptions.RemoveEmptyEntries);
        Debug.Log("order.Length = " + order.Length);
        for (int i = 0; i < order.Length; i++)
        {
            if (i == 0)
            {
                _body = order[i].Trim();
            }
            else
            {
                _body += Environment.NewLine + Environment.NewLine + i + ". " + order[i].Trim();
            }
        }
    }

    public string header { get { return _header; } }
    public string body { get { return _body; } }
}
