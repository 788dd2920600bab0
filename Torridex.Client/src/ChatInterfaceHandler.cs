/*
 * Coordinates the controls of one chat window, so every control property must be assigned before
 * Initialize hooks up their events. Sending turns the editor's flow document into a SendMessage
 * made of token strings and picture paths, hands it to the ProcessSendMessage subscribers, then
 * clears the editor. The history panel pages through this account's local CHAT table for the
 * contact. Its state lives in _historyPageViewData, which is created when the history toggle is
 * checked; each navigation handler changes its Index and then calls SetHistoryPageNavigation,
 * which reloads the page and updates the buttons. The handler also opens the emotion popup, routes
 * dropped files, and trims old paragraphs from the live viewer.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Torridex.Service.Data;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace Torridex.Client
{
    public class ChatInterfaceHandler
    {
        /// <summary>
        /// Static, so the limit is shared by every open chat window; MessageViewerMaxRowsHandle
        /// reads it.
        /// </summary>
        public static int ViewerMaxRows = 64;
        public static int HistoryMaxRows = int.MaxValue;

        public ThemeWindow Host { get; set; }

        public UserControl ChatInterface { get; set; }

        /// <summary>
        /// 聊天对象。
        /// </summary>
        public Contact ContactData { get; set; }

        public Button ButtonSend { get; set; }

        public Button ButtonFont { get; set; }
        public ToggleButton ButtonEmotion { get; set; }
        public Button ButtonImage { get; set; }

        public EmbeddedRichTextBox MessageViewer { get; set; }

        public EmbeddedRichTextBox MessageEditor { get; set; }
        public DateTime ChatTime { get; set; }

        public EmbeddedRichTextBox MessageHistory { get; set; }

        public Grid HistoryPanel { get; set; }

        public ToggleButton ButtonHistory { get; set; }

        public Button ButtonSearchDate { get; set; }

        public TextBlock TextBlockDate { get; set; }

        public Button ButtonHistoryPagePrevious { get; set; }

        public Button ButtonHistoryPageNext { get; set; }

        public Button ButtonHistoryPageBegin { get; set; }

        public Button ButtonHistoryPageEnd { get; set; }

        public TextBox TextBoxHistoryPageIndex { get; set; }

        public TextBlock TextBlockHistoryPageCount { get; set; }

        /// <summary>
        /// Backing delegate for ProcessSendMessage; SendMessage invokes it directly once a message
        /// has been assembled.
        /// </summary>
        private ProcessSendMessageEventHandler processSendMessage;
        public event ProcessSendMessageEventHandler ProcessSendMessage
        {
            add { processSendMessage += value; }
            remove { processSendMessage -= value; }
        }

        private bool _rowUpdating;

        /// <summary>
        /// Null until the history toggle is first checked, which is why every navigation handler
        /// returns early while it is null.
        /// </summary>
        private PageViewData _historyPageViewData;

        public PageViewData HistoryPageViewData
        {
            get { return _historyPageViewData; }
        }

        /// <summary>
        /// Subscribes handlers only and does nothing to guard against a second call; calling it
        /// twice would attach each handler twice, so a single Enter would send twice.
        /// </summary>
        public void Initialize()
        {
            ButtonHistory.Checked += ButtonHistory_Checked;
            ButtonHistory.Unchecked += ButtonHistory_Unchecked;

            ButtonSearchDate.Click += ButtonSearchDate_Click;
            ButtonHistoryPagePrevious.Click += ButtonHistoryPagePrevious_Click;
            ButtonHistoryPageNext.Click += ButtonHistoryPageNext_Click;
            ButtonHistoryPageBegin.Click += ButtonHistoryPageBegin_Click;
            ButtonHistoryPageEnd.Click += ButtonHistoryPageEnd_Click;

            ButtonSend.Click += ButtonSend_Click;
            ButtonFont.Click += ButtonFont_Click;

            ButtonEmotion.GotKeyboardFocus += ButtonEmotion_GotKeyboardFocus;
            ButtonEmotion.Click += ButtonEmotion_Click;
            ButtonEmotion.LostKeyboardFocus += ButtonEmotion_LostKeyboardFocus;

            ButtonImage.Click += ButtonImage_Click;

            TextBoxHistoryPageIndex.KeyDown += TextBoxHistoryPageIndex_KeyDown;

            MessageEditor.PreviewKeyDown += MessageEditor_PreviewKeyDown;

            MessageEditor.TextChanged += MessageEditor_TextChanged;
        }

        private void MessageEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 编辑框有改动：发送时先锁定撤销单元（SendMessage 读 Tag）
            MessageEditor.Tag = true;
        }

        private void TextBoxHistoryPageIndex_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                HistoryPageIndexInputPrompt();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Accepts only a whole number from 1 to Count. Anything else puts the current Index back
        /// into the box and leaves the page as it is. For example, with Count 3, typing "5" or
        /// "abc" restores the old value, while "2" moves to page 2 and reloads.
        /// </summary>
        private void HistoryPageIndexInputPrompt()
        {
            if (_historyPageViewData == null)
                return;

            var pageIndex = _historyPageViewData.Index;

            // TryParse overwrites pageIndex even when it fails, so the first assignment above is
            // not what is used on the failure path.
            if (!(int.TryParse(TextBoxHistoryPageIndex.Text.Trim(), out pageIndex) && 0 < pageIndex))
            {
                TextBoxHistoryPageIndex.Text = _historyPageViewData.Index.ToString(CultureInfo.InvariantCulture);
                return;
            }

            if (pageIndex <= _historyPageViewData.Count)
            {
                _historyPageViewData.Index = pageIndex;
            }
            else
            {
                TextBoxHistoryPageIndex.Text = _historyPageViewData.Index.ToString(CultureInfo.InvariantCulture);
                return;
            }

            SetHistoryPageNavigation();
        }

        private void ButtonHistoryPageEnd_Click(object sender, RoutedEventArgs e)
        {
            if (_historyPageViewData == null)
                return;

            // With an empty history Count is 0, so this sets Index to 0; SetHistoryPageNavigation
            // then leaves the text box unchanged and disables all four buttons.
            _historyPageViewData.Index = _historyPageViewData.Count;

            SetHistoryPageNavigation();
        }

        private void ButtonHistoryPageBegin_Click(object sender, RoutedEventArgs e)
        {
            if (_historyPageViewData == null)
                return;

            _historyPageViewData.Index = 1;

            SetHistoryPageNavigation();
        }

        private void ButtonHistoryPageNext_Click(object sender, RoutedEventArgs e)
        {
            if (_historyPageViewData == null)
                return;

            if (_historyPageViewData.Index < _historyPageViewData.Count)
                _historyPageViewData.Index++;

            SetHistoryPageNavigation();
        }

        private void ButtonHistoryPagePrevious_Click(object sender, RoutedEventArgs e)
        {
            if (_historyPageViewData == null)
                return;

            if (1 < _historyPageViewData.Index)
                _historyPageViewData.Index--;

            SetHistoryPageNavigation();
        }

        private void ButtonSearchDate_Click(object sender, RoutedEventArgs e)
        {
            // 选定日期后跳到该日记录所在的页
            DateSelector.Show(DateTime.Today, selector =>
            {
                var date = ((DateSelector)selector).Calendar.SelectedDate.Value;
                TextBlockDate.Text = date.ToString("yyyy-MM-dd");
                if (_historyPageViewData == null)
                    return;
                int count;
                // Loads every row for the contact (page 1, size int.MaxValue), so the match is
                // searched over the whole history and not only the visible page.
                var rows = GetHistoryPage(ContactData.ID, 1, int.MaxValue, out count);
                int row = rows.FindIndex(r => r.ChatTime.Date >= date);
                // Turns the zero-based row of the first record on or after the date into a
                // one-based page number. With a page size of 20, row 45 gives 45/20+1 = 3. If no
                // record is that late, the last row is used: 50 rows gives 49/20+1 = 3. An empty
                // history gives -1/20+1 = 1, because integer division truncates toward zero.
                _historyPageViewData.Index = (row < 0 ? count - 1 : row) / _historyPageViewData.Size + 1;
                SetHistoryPageNavigation();
            }, ButtonSearchDate);
        }

        private void ButtonHistory_Unchecked(object sender, RoutedEventArgs e)
        {
            HistoryPanel.Visibility = Visibility.Hidden;
        }

        private void ButtonHistory_Checked(object sender, RoutedEventArgs e)
        {
            HistoryPanel.Visibility = Visibility.Visible;

            // 从最后一页看起
            int count;
            // Size 0 makes Take return nothing, so this call is used only for the total count it
            // reports.
            GetHistoryPage(ContactData.ID, 1, 0, out count);
            _historyPageViewData = new PageViewData { Size = PageViewData.HistoryPageSize, DataLength = count };
            // Rounds the record count up to whole pages. For example, 45 records at 20 per page
            // gives (45+19)/20 = 3 pages, and 0 records gives 0 pages.
            _historyPageViewData.Count = (count + _historyPageViewData.Size - 1) / _historyPageViewData.Size;
            // Starting at the last page shows the newest records first; the page index is reset
            // every time the panel is opened.
            _historyPageViewData.Index = _historyPageViewData.Count;
            TextBlockHistoryPageCount.Text = "/" + _historyPageViewData.Count;
            SetHistoryPageNavigation();
        }

        /// <summary>
        /// 与联系人的聊天记录（本帐户的 CHAT 表，按时间）的第 index 页（从 1 起，每页 size 条）；count 为记录总数。
        /// </summary>
        internal static List<ContactChat> GetHistoryPage(int contactId, int index, int size, out int count)
        {
            var table = "CHAT" + LoginAccount.Instance.Id;
            Manager.local_connection_setting.CreateChatTable(table);
            var rows = new List<ContactChat>();
            using (SqlCeConnection cnn = Manager.local_connection_setting.getSqlCeConnection())
            {
                cnn.Open();
                // Sorting by number after createTime keeps a fixed order for records that share a
                // timestamp, so page boundaries stay stable between loads.
                SqlCeCommand command = new SqlCeCommand("SELECT createTime, content, nickname FROM " + table + " WHERE speaker = @speaker ORDER BY createTime, number", cnn);
                command.Parameters.Add(new SqlParameterEx("@speaker", contactId));
                SqlCeDataReader reader = command.ExecuteReader();
                while (reader.Read())
                    rows.Add(new ContactChat { SenderId = contactId, ChatTime = reader.GetDateTime(0), Content = reader.GetString(1), Sender_NickName = reader.GetString(2) });
            }
            count = rows.Count;
            return rows.Skip((index - 1) * size).Take(size).ToList();
        }

        /// <summary>
        /// 在记录框中显示当前页。
        /// </summary>
        private void LoadHistoryPage()
        {
            int count;
            ClearText(MessageHistory.Document);
            foreach (var chat in GetHistoryPage(ContactData.ID, _historyPageViewData.Index, _historyPageViewData.Size, out count))
            {
                MessageHistory.AppendTime(chat.ChatTime);
                MessageHistory.AppendMessage(new ChatMessageContent { Name = chat.Sender_NickName, Content = chat.Content });
            }
            MessageHistory.ScrollToEnd();
        }

        public void Loaded()
        {
        }

        /// <summary>
        /// 把图片文件放入编辑框（拖放或选取的文件；null 时不做什么）。
        /// </summary>
        public void PostInterface_SendImageBySourceFile(string[] filenames)
        {
            if (filenames == null)
                return;

            // The extension test ignores case, so "photo.PNG" and "a.Jpeg" both go into the
            // editor. For non-image files, the existence check decides whether a file transfer is
            // started.
            foreach (string filename in filenames)
            {
                // 图片放入编辑框，其他文件发给对方（文件传输）
                if (System.Text.RegularExpressions.Regex.IsMatch(Path.GetExtension(filename), @"^\.(jpg|jpeg|png|bmp|gif)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    MessageEditor.InsertPicture(filename);
                else if (File.Exists(filename))
                    FileTransferViewer.SendFile(ContactData.ID, filename);
            }
        }

        /// <summary>
        /// Iterates over a copied list because removing blocks while enumerating the live
        /// collection directly is not allowed.
        /// </summary>
        public static void ClearText(FlowDocument document)
        {
            foreach (Block block in document.Blocks.ToList())
            {
                document.Blocks.Remove(block);
            }
        }

        internal void ButtonImage_Click(object sender, RoutedEventArgs e)
        {
            var share = new PictureShare(this);

            share.ShowMe();
        }

        private void ButtonFont_Click(object sender, RoutedEventArgs e)
        {
            TextContentStyleSelector.Show(ButtonFont);
        }

        /// <summary>
        /// Each time the button gains focus, a new emotion panel is built. The button and the panel
        /// reference each other through their Tag properties.
        /// </summary>
        private void ButtonEmotion_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var emotion = new EmotionRadioButton();
            ButtonEmotion.Tag = emotion;
            emotion.Tag = ButtonEmotion;
            // Handlers attached here to the host window and the panel are detached again in the
            // Closed handler below, so a closed panel does not keep receiving window clicks or key
            // events.
            Host.MouseLeftButtonDown += emotion.WindowClick;
            emotion.PreviewKeyUp += emotion.EmotionRadioButton_PreviewKeyUp;
            emotion.HotEmotionViewer.PreviewKeyUp += emotion.EmotionRadioButton_PreviewKeyUp;
            emotion.MyEmotionViewer.PreviewKeyUp += emotion.EmotionRadioButton_PreviewKeyUp;
            // 表情面板弹出在按钮上方；选中的表情放入编辑框
            var popup = new Popup { Child = emotion, PlacementTarget = ButtonEmotion, Placement = PlacementMode.Top, StaysOpen = true };
            SelectionChangedEventHandler pick = delegate (object s, SelectionChangedEventArgs a)
            {
                // Works out which of the two lists raised the event by comparing the sender with
                // the "my emotions" list; any other sender is treated as the hot list.
                var selector = s == emotion.MyEmotionViewer.EmotionList ? emotion.MyEmotionViewer : emotion.HotEmotionViewer;
                // A selection change that leaves nothing selected inserts nothing.
                if (selector.SelectedEmotion == null)
                    return;
                MessageEditor.InsertEmotion(selector.SelectedEmotion);
                emotion.Close();
                MessageEditor.Focus();
            };
            emotion.HotEmotionViewer.EmotionList.SelectionChanged += pick;
            emotion.MyEmotionViewer.EmotionList.SelectionChanged += pick;
            emotion.Closed += delegate
            {
                Host.MouseLeftButtonDown -= emotion.WindowClick;
                emotion.PreviewKeyUp -= emotion.EmotionRadioButton_PreviewKeyUp;
                emotion.HotEmotionViewer.PreviewKeyUp -= emotion.EmotionRadioButton_PreviewKeyUp;
                emotion.MyEmotionViewer.PreviewKeyUp -= emotion.EmotionRadioButton_PreviewKeyUp;
                // Closing also clears the toggle and hides the popup, so the button's checked
                // state follows whether the panel is visible.
                ButtonEmotion.IsChecked = false;
                popup.IsOpen = false;
            };
            popup.IsOpen = true;
        }

        private void ButtonEmotion_Click(object sender, RoutedEventArgs e)
        {
            // If focus cannot be taken, GotKeyboardFocus is not raised and no panel opens, so the
            // toggle is unchecked to avoid a checked button with nothing shown.
            if (ButtonEmotion.Focus() == false)
            {
                ButtonEmotion.IsChecked = false;
            }
        }

        private void ButtonEmotion_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Drops the panel reference only once the toggle is already unchecked; a panel that is
            // still open keeps its link.
            if (ButtonEmotion.IsChecked == false)
            {
                ButtonEmotion.Tag = null;
                e.Handled = true;
            }
        }

        private void MessageEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Ctrl+Enter sends, as chosen (PersonalSettings.MessageSendMode); in Enter mode
            // Shift+Enter also sends. Handling the key in the preview stage keeps the editor from
            // inserting a line break.
            if (e.Key == Key.Enter && (Keyboard.Modifiers == ModifierKeys.Control) == (AppData.PersonalSettings != null && AppData.PersonalSettings.MessageSendMode == MessageSendMode.CtrlEnter))
            {
                SendMessage();
                e.Handled = true;
            }
        }

        private void ButtonSend_Click(object sender, RoutedEventArgs e)
        {
            SendMessage();
        }

        private bool OverrunMessageEditorLength()
        {
            // 会话窗口发送的上限为 50000 字
            return new TextRange(MessageEditor.Document.ContentStart, MessageEditor.Document.ContentEnd).Text.Length > 50000;
        }

        private void SendMessage()
        {
            // An editor with no blocks returns before the length check and before anything is
            // sent.
            if (MessageEditor.Document.Blocks.Count == 0)
                return;

            if (OverrunMessageEditorLength() == true)
            {
                MessageBox.Show("发送文字较多，请删减一些。");
                return;
            }

            var sendMessage = new SendMessage();
            sendMessage.SpeakerId = LoginAccount.Instance.Id;
            sendMessage.ListenerId = ContactData.ID;
            sendMessage.FontStyle = string.Empty;
            sendMessage.Message = new List<string>();
            sendMessage.Pictures = new List<string>();

            ArrangeMessage(ref sendMessage.Message, ref sendMessage.Pictures);

            // Content that produces no tokens and no pictures, such as empty runs only, is not
            // sent, and the editor keeps its state.
            if (sendMessage.Message.Count == 0 &&
                sendMessage.Pictures.Count == 0)
            {
                return;
            }

            // Subscribers are invoked before the editor is cleared, because the message was built
            // from the editor's current contents.
            processSendMessage(this,
                new ProcessSendMessageEventArgs(ProcessSendMessageType.Send, sendMessage));

            // Tag is set by MessageEditor_TextChanged, so an undo snapshot is taken only when the
            // text has changed since the last send.
            if (MessageEditor.Tag != null)
            {
                MessageEditorEditor.SnapshotUndo(MessageEditor);
                MessageEditor.Tag = null;
            }

            ClearText(MessageEditor.Document);
            // Moves the caret back to the start of the now-empty document so that the next input
            // begins there.
            MessageEditor.CaretPosition = MessageEditor.Document.ContentStart;
        }

        /// <summary>
        /// Two passes over the editor's paragraphs; only Paragraph blocks are read, and other block
        /// types contribute nothing.
        /// </summary>
        private void ArrangeMessage(ref List<string> message, ref List<string> pictures)
        {
            foreach (var block in MessageEditor.Document.Blocks)
            {
                if (block is Paragraph)
                {
                    var pg = block as Paragraph;

                    // Enumerates a copy of the inlines because this pass inserts new runs into the
                    // same collection.
                    foreach (var inline in pg.Inlines.ToList())
                    {
                        if (inline is Run)
                        {
                            for (int k = 0; ; k++)
                            {
                                if (k >= 2) break;

                                string sub;

                                if (k == 0)
                                    sub = "\\r\\n";
                                else
                                    sub = "\\r\\n";

                                var sr = inline as Run;
                                
                                if (sr.Text.Contains(sub))
                                {
                                    Run run2 = new System.Windows.Documents.Run(inline.ContentStart.GetTextInRun(LogicalDirection.Forward));
                                    run2.Tag = sr.Tag;
                                    pg.Inlines.InsertBefore(sr, run2);
                                    
                                    MessageEditor.Selection.Select(run2.ContentStart, run2.ContentEnd);
                                    MessageEditor.Selection.Text = string.Empty;
                                }
                            }      
                        }
                    }
                }
            }

            // The second pass builds the outgoing token list in document order. Tagged runs are
            // split on commas. A "Picture" token adds the run's text as a picture path, and a
            // token ending in a line break is split into its text and the break. Untagged,
            // non-empty runs get the "<html/>" prefix. Embedded images add their Uri to pictures,
            // emotions add "<emot/>" and then their path, and hyperlinks add "<a_>" and then their
            // absolute URI.
            foreach (var block in MessageEditor.Document.Blocks)
            {
                if (block is Paragraph)
                {
                    var pg = block as Paragraph;

                    foreach (var inline in pg.Inlines)
                    {
                        if (inline is Run)
                        {
                            var run = inline as Run;
                            if (run.Tag != null)
                            {
                                var split = run.Tag.ToString().Split(',');
                                foreach (var str in split)
                                {
                                    if (str.Equals("Picture", StringComparison.OrdinalIgnoreCase))
                                    {
                                        pictures.Add(run.Text);
                                    }
                                    else if (str.EndsWith("\r\n", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // For example, "abc\r\n" yields "abc" followed by "\r\n";
                                        // a bare "\r\n" yields an empty string and then the break.
                                        var p = str.Substring(0, str.Length - 2);
                                        message.Add(p);
                                        message.Add("\r\n");
                                    }
                                    else if (str.EndsWith("\n", StringComparison.OrdinalIgnoreCase))
                                    {
                                        var p = str.Substring(0, str.Length - 1);
                                        message.Add(p);
                                        message.Add("\n");
                                    }
                                    else if (str.EndsWith("\r", StringComparison.OrdinalIgnoreCase))
                                    {
                                        var p = str.Substring(0, str.Length - 1);
                                        message.Add(p);
                                        message.Add("\r");
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(str))
                                        {
                                        }
                                        else
                                        {
                                            message.Add(str);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (run.Text != string.Empty)
                                    message.Add("<html/>" + run.Text);
                            }
                        }
                        else if (inline is InlineUIContainer && inline.Tag is EmbeddedImage)
                        {
                            pictures.Add(((EmbeddedImage)inline.Tag).Uri);
                        }
                        else if (inline is InlineUIContainer && inline.Tag is Emotion)
                        {
                            message.Add("<emot/>");
                            // 表情以程序目录下的相对路径发出，对方在自己的程序目录中找到它
                            message.Add(Path.GetRelativePath(GApp.ApplicationPath, ((Emotion)inline.Tag).Path));
                        }
                        else if (inline is Hyperlink)
                        {
                            message.Add("<a_>");
                            message.Add(((Hyperlink)inline).NavigateUri.AbsoluteUri);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the oldest blocks from the front so that at most ViewerMaxRows remain. For
        /// example, 70 blocks with a limit of 64 removes the first 6.
        /// </summary>
        public void MessageViewerMaxRowsHandle()
        {
            int paragraphCount = MessageViewer.Document.Blocks.Count;
            if (paragraphCount > ViewerMaxRows)
            {
                int endIndex = paragraphCount - ViewerMaxRows;
                for (int paragraphIndex = 0; paragraphIndex < endIndex; paragraphIndex++)
                {
                    MessageViewer.Document.Blocks.Remove(MessageViewer.Document.Blocks.First());
                }
            }
        }

        /// <summary>
        /// Adds the given inline and then a line-break run, so the message body that follows starts
        /// on its own line.
        /// </summary>
        public void InsertHeader(EmbeddedRichTextBox rtb, Brush headerBrush, Inline inline)
        {
            InsertInline(rtb, inline);
            InsertBehavior(rtb, "\r\n");
        }

        /// <summary>
        /// Builds the header as a run in a fixed font and size, coloured with headerBrush, followed
        /// by a line break.
        /// </summary>
        public void InsertHeader(EmbeddedRichTextBox rtb, Brush headerBrush, string name)
        {
            InsertInline(rtb, new Run(name)
            {
                FontFamily = new FontFamily("微软雅黑"),
                FontSize = 10.8,
                Foreground = headerBrush,
            });
            InsertBehavior(rtb, "\r\n");
        }

        /// <summary>
        /// Shorthand that writes the header into the live message viewer.
        /// </summary>
        public void InsertHeader(Brush headerBrush, string name)
        {
            InsertHeader(MessageViewer, headerBrush, name);
        }

        internal void InsertBehavior(EmbeddedRichTextBox rtb, string text)
        {
            InsertInline(rtb, new Run(text));
        }

        internal void InsertInline(EmbeddedRichTextBox rtb, Inline inline)
        {
            rtb.Add(inline);
        }

        /// <summary>
        /// On the first pass the loop stores the whole text as one entry, because the substring
        /// after it is empty, so the list holds a single string. That string becomes a plain run if
        /// it is "\r\n" or a single character. Otherwise it is looked up in the expression table: a
        /// match becomes an element created from the style's path, and anything else becomes a
        /// plain run.
        /// </summary>
        private void ParseElement(Paragraph viewContent, Run viewRun)
        {
            string content = viewRun.Text;
            if (string.IsNullOrEmpty(content))
                return;

            var contents = new List<string>();

            while (content.Length > 0)
            {
                contents.Add(content);
                content = content.Substring(contents.Last().Length);
            }

            foreach (var text in contents)
            {
                if (text == "\r\n")
                {
                    viewContent.Inlines.Add(new Run("\r\n"));
                    continue;
                }
                if (text.Length == 1)
                {
                    viewContent.Inlines.Add(new Run(text));
                    continue;
                }

                StyleBase style;

                if (CharacterPacket.ExpressionTable.Expressions.TryGetValue(text, out style))
                {
                    viewContent.Inlines.Add(CharacterPacket.CreateElement(style.Path));
                }
                else
                {
                    viewContent.Inlines.Add(new Run(text));
                }
            }
        }

        /// <summary>
        /// Reloads the current page, then enables all four buttons and disables them again
        /// according to Index. On page 1 of 3, Begin and Previous are off; on a single page, all
        /// four are off. An Index of 0, from an empty history, leaves the text box as it was.
        /// </summary>
        internal void SetHistoryPageNavigation()
        {
            if (_historyPageViewData == null)
                return;

            LoadHistoryPage();

            ButtonHistoryPageBegin.IsEnabled = true;
            ButtonHistoryPagePrevious.IsEnabled = true;
            ButtonHistoryPageNext.IsEnabled = true;
            ButtonHistoryPageEnd.IsEnabled = true;

            if (0 < _historyPageViewData.Index)
                TextBoxHistoryPageIndex.Text = _historyPageViewData.Index.ToString(CultureInfo.InvariantCulture);

            if (_historyPageViewData.Index <= 1)
            {
                ButtonHistoryPageBegin.IsEnabled = false;
                ButtonHistoryPagePrevious.IsEnabled = false;
            }

            if (_historyPageViewData.Index >= _historyPageViewData.Count)
            {
                ButtonHistoryPageNext.IsEnabled = false;
                ButtonHistoryPageEnd.IsEnabled = false;
            }
        }
    }
}
