/*
 * Extends RichTextBox so chat content travels as a list of tagged parts: "<html/>" plus text,
 * "<a_>" followed by a URI part, "<img/>" followed by a path part, and "<emot/>" followed by a
 * path part. Append and InsertData turn such lists into inlines, and GetSelectedData turns the
 * selection back into the same form. The Copy, Cut and Paste bindings carry that form over the
 * clipboard as newline-joined text under DefaultString.ClipboardFormat, next to plain text.
 * Pictures and emotions are InlineUIContainers whose Tag holds the EmbeddedImage or Emotion that
 * serialization reads, so those tags must stay in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// A enhanced version of RichTextBox which supports HyperLink and Emotion.
    /// </summary>
    public partial class EmbeddedRichTextBox : RichTextBox
    {

        #region Constructors

        /// <summary>
        /// These bindings give Copy, Cut and Paste this control's own handlers, so the clipboard
        /// carries the tagged part list alongside plain text.
        /// </summary>
        public EmbeddedRichTextBox()
        {
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, this.OnCopy));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, this.OnCut));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, this.OnPaste));
        }
        #endregion
        #region Methods

        /// <summary>
        /// Opens a link by its displayed text, not by NavigateUri. Each Run inside the hyperlink is
        /// started only if it parses as an absolute http, https or mailto URI.
        /// </summary>
        void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            
            Hyperlink h = (Hyperlink)sender;
            foreach (var t in h.Inlines)
            {
                // Every inline of the hyperlink is cast to Run, which matches the links built by
                // Append and InsertData, where each holds a single Run.
                var r = (Run)t;
                if (IsWebLink(r.Text))
                {
                    Util.ProcessStart(r.Text);
                }
            }
        }

        private static bool IsWebLink(string text)
        {
            Uri uri;
            // Relative or unparsable text is rejected before the scheme check, so a bare host name
            // without a scheme returns false.
            if (!Uri.TryCreate(text, UriKind.Absolute, out uri))
            {
                return false;
            }
            return uri.Scheme == Uri.UriSchemeHttp
                || uri.Scheme == Uri.UriSchemeHttps
                || uri.Scheme == Uri.UriSchemeMailto;
        }

        void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            TextRange selection = new TextRange(this.Selection.Start, this.Selection.End);
            // The selection is serialized before its text is removed. In a read-only box, Cut
            // behaves like Copy.
            this.SetClipboard(selection, this.GetSelectedData());
            if (!IsReadOnly)
                selection.Text = string.Empty;
        }

        void OnCopy(object sender, ExecutedRoutedEventArgs e)
        {
            TextRange selection = new TextRange(this.Selection.Start, this.Selection.End);
            this.SetClipboard(selection, this.GetSelectedData());
        }

        void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            // 本程序复制的内容（各段的列表）有图片、表情或链接时按段放入，其他的作为文字放在光标处
            if (IsReadOnly)
                return;
            // The custom format is split back into parts on the newline that SetClipboard used to
            // join them.
            List<string> data = System.Windows.Clipboard.ContainsData(DefaultString.ClipboardFormat)
                ? new List<string>(((string)System.Windows.Clipboard.GetData(DefaultString.ClipboardFormat)).Split('\n')) : null;
            // When every part is plain text, the plain-text copy replaces the selection instead.
            // Only lists holding a link, picture or emotion go through InsertData, which places
            // parts by paragraph rather than at the caret.
            if (data != null && data.Exists(d => !d.StartsWith("<html/>")))
                this.InsertData(data);
            else if (System.Windows.Clipboard.ContainsText())
                this.Selection.Text = System.Windows.Clipboard.GetText();
        }

        /// <summary>
        /// 把选中的内容放入剪贴板：各段的列表（DefaultString.ClipboardFormat）与纯文字。
        /// </summary>
        void SetClipboard(TextRange selection, List<string> data)
        {
            var dataObject = new DataObject();
            dataObject.SetData(DefaultString.ClipboardFormat, string.Join("\n", data));
            dataObject.SetText(selection.Text);
            // Passing true keeps the data on the clipboard after the application exits.
            System.Windows.Clipboard.SetDataObject(dataObject, true);
        }

        /// <summary>
        /// Appends the message to the control without word wrapping.
        /// </summary>
        /// <param name="messages"></param>
        public void Append(TextContentStyle tcs, List<string> messages)
        {
            // An empty prefix means picture paths in the messages are used unchanged.
            this.Append(tcs, messages, String.Empty);
        }

        public void Append(TextContentStyle tcs, List<string> messages, string pictureUriPrefix)
        {
            // Every part is appended to the first paragraph, which is created when the document is
            // empty. That paragraph's line height and spacing are reset on every call.
            if (Document.Blocks.Count < 1)
            {
                Document.Blocks.Add(new Paragraph());
            }
            Paragraph first = (Paragraph)Document.Blocks.FirstBlock;
            first.LineHeight = 25;
            first.Margin = new Thickness(0, 0, 0, 0);
            first.Padding = new Thickness(0, 0, 0, 0);
            int index = 0;
            while (index < messages.Count)
            {
                // Link, picture and emotion markers consume the following part as their value. The
                // extra step inside the branch and the step at the loop's end skip both parts. For
                // example, "<img/>", "a.png", "hi" inserts the picture and then the text "hi".
                if (messages[index].Contains("<a_"))
                {
                    Hyperlink h = new Hyperlink(new Run(messages[index + 1]));
                    h.NavigateUri = new Uri(messages[index + 1]);
                    h.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
                    first.Inlines.Add(h);
                    index = index + 1;
                }
                else if (messages[index].Contains("<html/>"))
                {
                    // Each text part starts on its own line inside the paragraph, because
                    // InsertText adds a LineBreak after any existing content.
                    this.InsertText(messages[index].Substring("<html/>".Length), first);
                }
                else if (messages[index].Contains("<img/>"))
                {
                    string uri = messages[index + 1];
                    if (pictureUriPrefix != string.Empty)
                    {
                            string ext = System.IO.Path.GetExtension(uri);
                            string filename = System.IO.Path.GetFileNameWithoutExtension(uri);
                            // With a prefix, only the file name of the received path is kept and
                            // rebased into GApp.TempPath. For example, "x\pic.png" with prefix
                            // "p_" becomes TempPath\p_pic.png.
                            uri = System.IO.Path.Combine(GApp.TempPath, pictureUriPrefix + filename) + ext;
                    }
                    this.InsertPicture(uri, first);
                    index = index + 1;
                }
                else if (messages[index].Contains("<emot/>") == true)
                {
                    string path = Util.NormalizePath(messages[index + 1]);
                    this.InsertEmotion(new Emotion() { Path = path }, first);
                    index += 1;
                }
                else
                {
                    // 没有标记的段（服务器转来的纯文字）
                    this.InsertText(messages[index], first);
                }
                // The style is applied to whatever inline is last in the paragraph after each
                // part. For a picture that is the container of its view button.
                ApplyTextContentStyle(first.Inlines.LastInline, tcs);
                index = index + 1;
            }
        }

        private void InsertUrl(string url, Paragraph paragraph)
        {
            Hyperlink h = new Hyperlink(new Run(url));
            h.NavigateUri = new Uri(url);
            // Unlike the links from Append, this one opens the URL on Click and does not check the
            // scheme.
            h.Click += delegate(object sender, RoutedEventArgs e) { Util.ProcessStart(url); };
            paragraph.Inlines.Add(h);
        }

        /// <summary>
        /// Used when pasting. Link parts go to the paragraph at the selection end, while text,
        /// pictures and emotions go through the single-argument inserts into the last block.
        /// </summary>
        public void InsertData(List<string> data)
        {
            int index = 0;
            while (index < data.Count)
            {
                if (data[index].Contains("<a_"))
                {
                    Hyperlink h = new Hyperlink(new Run(data[index + 1]));
                    h.NavigateUri = new Uri(data[index + 1]);
                    h.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);

                    this.Selection.End.Paragraph.Inlines.Add(h);
                    index = index + 1;
                }
                if (data[index].Contains("<html/>"))
                {
                    this.InsertText(data[index].Substring("<html/>".Length));
                }
                if (data[index].Contains("<img/>"))
                {
                    this.InsertPicture(data[index + 1]);
                    index = index + 1;
                }
                else if (data[index].Contains("<emot/>") == true)
                {
                    string path = Util.NormalizePath(data[index + 1]);
                    this.InsertEmotion(new Emotion() { Path = path });
                    index += 1;
                }
                index = index + 1;
            }
        }

        /// <summary>
        /// Reads the text of the first run in the first paragraph and matches it against the link,
        /// picture, emotion and item patterns. It then walks the first inline's context positions,
        /// passing each position and the matches to BindToMatch with a slot index from 0 to 3 into
        /// TempArray.
        /// </summary>
        public void BindTextContentStyle()
        {
            {
                Hyperlink h = null;

                // A link is "<a_", a target, ">", a text and "</a_>", where target and text use
                // only letters, digits and ":/_.". The lazy quantifiers keep each match to one
                // link.
                string link = "<a_[0-9a-zA-Z:/_.]*?>[0-9a-zA-Z:/_.]*?</a_>";
                MatchCollection linkMatches;

                // The title group takes every following character up to a "}" or ")" or the end of
                // the text.
                string image = "<img/>(?<title>([^})]+))";
                MatchCollection imageMatches;

                string emot = "<emot/>(?<title>([^})]+))";
                MatchCollection emotMatches;

                string item = "<item/>(?<title>([^})]+))";
                MatchCollection itemMatches;

                if (Document.Blocks.Count < 1)
                {
                    Document.Blocks.Add(new Paragraph());
                }
                Paragraph first = (Paragraph)Document.Blocks.FirstBlock;

                // Only the text from the first insertion position forward within that single run
                // is matched, and the same text is read for each pattern.
                linkMatches = System.Text.RegularExpressions.Regex.Matches(first.Inlines.FirstInline.ContentStart.GetInsertionPosition(LogicalDirection.Forward).GetTextInRun(LogicalDirection.Forward), link);
                imageMatches = System.Text.RegularExpressions.Regex.Matches(first.Inlines.FirstInline.ContentStart.GetInsertionPosition(LogicalDirection.Forward).GetTextInRun(LogicalDirection.Forward), image);
                emotMatches = System.Text.RegularExpressions.Regex.Matches(first.Inlines.FirstInline.ContentStart.GetInsertionPosition(LogicalDirection.Forward).GetTextInRun(LogicalDirection.Forward), emot);
                itemMatches = System.Text.RegularExpressions.Regex.Matches(first.Inlines.FirstInline.ContentStart.GetInsertionPosition(LogicalDirection.Forward).GetTextInRun(LogicalDirection.Forward), item);

                // Each slot starts at the first inline's content start. BindToMatch receives the
                // array by reference.
                TextPointer[] TempArray = new TextPointer[6]{
                    first.Inlines.FirstInline.ContentStart,
                    first.Inlines.FirstInline.ContentStart,
                    first.Inlines.FirstInline.ContentStart,
                    first.Inlines.FirstInline.ContentStart,
                    first.Inlines.FirstInline.ContentStart,
                    first.Inlines.FirstInline.ContentStart
                };

                TextPointer tempCaretPosition = first.Inlines.FirstInline.ContentStart;
                while (tempCaretPosition.CompareTo(first.Inlines.FirstInline.ContentEnd) < 0)
                {
                    if (linkMatches.Count > 0)
                    {
                        BindToMatch(linkMatches, ref TempArray, 0, tempCaretPosition);
                    }
                    if (imageMatches.Count > 0)
                    {
                        BindToMatch(imageMatches, ref TempArray, 1, tempCaretPosition);
                    }
                    if (emotMatches.Count > 0)
                    {
                        BindToMatch(emotMatches, ref TempArray, 2, tempCaretPosition);
                    }
                    if (itemMatches.Count > 0)
                    {
                        BindToMatch(itemMatches, ref TempArray, 3, tempCaretPosition);
                    }
                    // Stepping by context position visits each element boundary and run once,
                    // stopping at the first inline's content end.
                    tempCaretPosition = tempCaretPosition.GetNextContextPosition(LogicalDirection.Forward);
                }
            }
        }

        /// <summary>
        /// Insert an emotion on current caret position.
        /// </summary>
        /// <param name="emotion">The emotion.</param>
        public void InsertEmotion(Emotion emotion)
        {
            if (Document.Blocks.Count < 1)
            {
                Document.Blocks.Add(new Paragraph());
            }
            // The emotion is appended to the end of the last paragraph, not at the caret.
            Paragraph first = (Paragraph)Document.Blocks.LastBlock;

            InsertEmotion(emotion, first);
        }

        internal void InsertEmotion(Emotion emotion, Paragraph paragraph)
        {
            // An exception while building the image, such as from an invalid path, is swallowed
            // and nothing is inserted.
            try
            {
                Image image = new Image();
                // RelativeOrAbsolute accepts both relative paths and absolute URIs for emotions.
                image.Source = new BitmapImage(new Uri(emotion.Path, UriKind.RelativeOrAbsolute));
                image.Stretch = Stretch.None;
                // The negative bottom margin shifts the image down slightly relative to the text
                // line.
                image.Margin = new Thickness(0, 0, 0, -4);
                image.Tag = new TextRange(paragraph.ContentStart, paragraph.ContentEnd);
                image.MouseLeftButtonDown += new MouseButtonEventHandler(image_MouseLeftButtonDown);

                InlineUIContainer inlineUIConitainer = new InlineUIContainer();
                inlineUIConitainer.Child = image;
                // GetSelectedData reads this Emotion tag to serialize the container as "<emot/>"
                // followed by its path.
                inlineUIConitainer.Tag = emotion;

                paragraph.Inlines.Add(inlineUIConitainer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Insert a specific string to the end of current RichTextBox content,
        /// and then change content color from normal(black) to specific color.
        /// </summary>
        /// <param name="text">Text to be inserted.</param>
        public void InsertText(string text)
        {
            if (Document.Blocks.Count < 1)
            {
                Document.Blocks.Add(new Paragraph());
            }
            // Null or empty text is ignored, but an empty document still gains a paragraph first.
            Paragraph first = (Paragraph)Document.Blocks.LastBlock;

            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            InsertText(text, first);

            // EmphasizeText is called for both the ASCII period and the full-width period, after
            // the new text is in place.
            this.EmphasizeText(".");
            this.EmphasizeText("。");
        }

        /// <summary>
        /// Insert a specific string on a specific paragraph after a line break.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="paragraph"></param>
        public void InsertText(string text, Paragraph paragraph)
        {
            // Null or empty text adds nothing, not even a line break.
            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            // 接在段末：前面已有内容时先换行
            if (paragraph.Inlines.LastInline != null && !(paragraph.Inlines.LastInline is LineBreak))
                paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(text));
        }

        /// <summary>
        /// Walks from the selection start to its end and emits the tagged part list. A link becomes
        /// "&lt;a_&gt;" plus its absolute URI, a picture container "&lt;img/&gt;" plus its path, an
        /// emotion container "&lt;emot/&gt;" plus its path, and text "&lt;html/&gt;" plus the run's
        /// selected part. Each branch moves the pointer past what it emitted, and the loop stops
        /// once the pointer reaches Selection.End.
        /// </summary>
        private List<string> GetSelectedData()
        {
            List<string> data = new List<string>();
            TextPointer caretPosition = this.Selection.Start;
            for (; ; )
            {
                if (caretPosition.CompareTo(Selection.End) >= 0)
                    break;

                if (caretPosition.Parent is Hyperlink)
                {
                    data.Add("<a_>");
                    data.Add(((Hyperlink)caretPosition.Parent).NavigateUri.AbsoluteUri);
                    System.Diagnostics.Trace.WriteLine(string.Format("Run: {0}", ((Hyperlink)caretPosition.Parent).NavigateUri.AbsoluteUri));
                    // 跳过整个链接（停在其 Run 的末尾时，下一位置又在链接之内，复制不会结束）
                    caretPosition = ((Hyperlink)caretPosition.Parent).ElementEnd;
                }
                else if (caretPosition.Parent is InlineUIContainer && (caretPosition.Parent as InlineUIContainer).Tag is EmbeddedImage)
                {
                    data.Add("<img/>");
                    // A container aligned to Center has its Tag formatted as
                    // EmbeddedImageExcludeBoard; otherwise the EmbeddedImage's Uri is used.
                    // Containers built by InsertBitmapImage keep the default alignment, so they
                    // take the Uri branch.
                    data.Add(string.Format("{0}", (caretPosition.Parent as InlineUIContainer).BaselineAlignment == BaselineAlignment.Center ? (EmbeddedImageExcludeBoard)(caretPosition.Parent as InlineUIContainer).Tag : ((EmbeddedImage)(caretPosition.Parent as InlineUIContainer).Tag).Uri));
                    caretPosition = (caretPosition.Parent as InlineUIContainer).ElementEnd;
                }
                else if (caretPosition.Parent is InlineUIContainer && (caretPosition.Parent as InlineUIContainer).Tag is Emotion)
                {
                    data.Add("<emot/>");
                    data.Add(((Emotion)(caretPosition.Parent as InlineUIContainer).Tag).Path);
                    caretPosition = (caretPosition.Parent as InlineUIContainer).ElementEnd;
                }
                else
                {
                    // Text runs are also scanned for literal "<emot/>" tags, so an emotion written
                    // as text serializes as an emotion part.
                    var emotions = System.Text.RegularExpressions.Regex.Matches(caretPosition.GetTextInRun(LogicalDirection.Forward), @"<emot/>(?<title>([^})]+))");
                    if (emotions.Count == 0)
                    {
                        // 只取选中的部分
                        TextPointer next = caretPosition.GetNextContextPosition(LogicalDirection.Forward);
                        // When only part of a run is selected, next lies beyond Selection.End and
                        // the range is cut there. Selecting 3 of 10 characters yields "<html/>"
                        // followed by those 3.
                        data.Add("<html/>" + new TextRange(caretPosition, next.CompareTo(Selection.End) > 0 ? Selection.End : next).Text);
                        caretPosition = next;
                    }
                    else if (emotions[0].Index == 0)
                    {
                        data.Add(string.Format("<emot/>{0}", emotions[0].Groups["title"]));
                        caretPosition = caretPosition.GetPositionAtOffset(emotions[0].Result("${title}").Length - 2);
                    }
                    else
                    {
                        // When text precedes the tag, that text becomes its own "<html/>" part
                        // before the emotion part.
                        string emotsTile = emotions[0].Result("${title}");
                        string result = caretPosition.GetTextInRun(LogicalDirection.Forward).Substring(0, emotions[0].Index);
                        data.Add("<html/>" + result);
                        data.Add(string.Format("<emot/>{0}", emotsTile));
                        caretPosition = caretPosition.GetPositionAtOffset(result.Length + emotsTile.Length - 2);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Insert a specific picture to the end of current RichTextBox content.
        /// </summary>
        /// <param name="path">Specific picture local path.</param>
        public void InsertPicture(string path)
        {
            if (Document.Blocks.Count < 1)
            {
                Document.Blocks.Add(new Paragraph());
            }
            // The picture is appended to the last paragraph, which is created when the document is
            // empty.
            Paragraph first = (Paragraph)Document.Blocks.LastBlock;

            InsertPicture(path, first);
        }

        /// <summary>
        /// Insert a specific picture to a specific paragraph.
        /// </summary>
        /// <param name="path">Specific picture local path.</param>
        /// <param name="paragraph">Specific paragraph to be inserted.</param>
        public void InsertPicture(string path, Paragraph paragraph)
        {
            // Null, blank and non-existent paths are ignored silently. Trimming first lets padded
            // paths from messages still match a file.
            path = (path ?? String.Empty).Trim();
            if (path == String.Empty || path == null || File.Exists(path) == false)
            {
                return;
            }

            // Load and insert failures are swallowed here.
            try
            {
                BitmapImage bi = new BitmapImage(new Uri(path));
                this.InsertBitmapImage(path, paragraph, bi);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the picture scaled to fit a box 150 wide and 270 high, followed by a button that
        /// opens the file. The container's Tag carries an EmbeddedImage so copying can serialize
        /// the picture. Returns the Image, or null after logging an exception.
        /// </summary>
        private Image InsertBitmapImage(string path, Paragraph paragraph, BitmapImage bi)
        {
            try
            {
                System.Diagnostics.Debug.Assert(paragraph != null);
                {
                    InlineUIContainer inlineUIConitainer = new InlineUIContainer();

                    Image image = new Image();

                    //限制每个聊天记录中插入的图片的大小，不能超过150和270的方框
                    double width = 150;
                    double height = 270;
                    //计算缩放比例
                    double scaleX = width / bi.PixelWidth;
                    double scaleY = height / bi.PixelHeight;
                    // The smaller ratio makes both sides fit. A 600 by 300 picture gives 0.25 and
                    // 0.9, so 0.25 is used, and at 96 DPI it is shown at 150 by 75.
                    double scale = Math.Min(scaleX, scaleY);
                    //两个维度都缩小
                    if (scale < 1)
                    {
                        //给image赋值
                        image.Width = (int)(bi.Width * scale);
                        image.Height = (int)(bi.Height * scale);
                    }
                    image.Source = bi;
                    // Pictures that already fit keep their natural size, with no explicit Width or
                    // Height set.
                    image.Stretch = scale < 1 ? Stretch.Uniform : Stretch.None;
                    string source = path;
                    EmbeddedImage pictureResource = new EmbeddedImage();

                    string format = System.IO.Path.GetExtension(path);
                    // Format is set only for .png, .jpg and .x-ms-bmp, compared
                    // case-insensitively. Other extensions leave Format untouched.
                    if (format.ToLowerInvariant() == ".png")
                    {
                        pictureResource.Format = "image/png";
                    }
                    else if (format.ToLowerInvariant() == ".jpg")
                    {
                        pictureResource.Format = "image/jpg";
                    }
                    else if (format.ToLowerInvariant() == ".x-ms-bmp")
                    {
                        pictureResource.Format = "image/x-ms-bmp";
                    }
                    pictureResource.Name = Path.GetFileNameWithoutExtension(source);

                    // A second descriptor with the same format, name and path serves as the view
                    // button's Tag and click target.
                    EmbeddedImageExcludeBoard pictureResourceBar = new EmbeddedImageExcludeBoard();
                    pictureResourceBar.Format = pictureResource.Format;
                    pictureResourceBar.Name = pictureResource.Name;

                    pictureResource.Uri = path;
                    pictureResourceBar.Uri = path;

                    inlineUIConitainer.Tag = pictureResource;
                    inlineUIConitainer.Child = image;
                    paragraph.Inlines.Add(inlineUIConitainer);

                    Button button = new UIHelper.HyperlinkButton();
                    // When called from InsertPicture the path is non-empty, so the button is
                    // added.
                    if (pictureResourceBar.Uri != string.Empty)
                    {
                        button.Tag = pictureResourceBar;
                        button.Click += delegate (object sender, RoutedEventArgs e)
                        {
                            Util.ProcessStart(pictureResourceBar.Uri);
                        };
                        button.Content = "点击查看";
                        InlineUIContainer container = new InlineUIContainer();
                        container.Child = button;
                        // The button goes directly after its picture's container.
                        paragraph.Inlines.InsertAfter(inlineUIConitainer, container);
                    }
                    return image;
                }
            }
            catch (Exception exp)
            {
                // The exception message goes to the service log and null is returned. Any inlines
                // already added stay in place.
                Torridex.Service.LogFile.WriteLine(exp.Message);
            }
            return null;
        }

        #endregion
    }
}
