namespace Torridex.Zdh.Common {
    /// <summary>
    /// Text put into the client's tagged message markup (&lt;html/&gt;, &lt;font&gt;, &lt;emot/&gt;...).
    /// </summary>
    public static class SensitiveWord {
        /// <summary>
        /// Angle brackets become entities, so plain text can't open a tag, and whitespace
        /// becomes its tags: a space "&amp;nbsp;", a line break "&lt;br/&gt;".
        /// </summary>
        public static string BracketWhitespaceToTegs(string text) {
            return text.Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace(" ", "&nbsp;").Replace("\r\n", "<br/>").Replace("\n", "<br/>");
        }
    }
}
