/*
 * A rich text box that turns configured formula patterns typed by the user into small inline
 * images. LoadConfig must run after TextConfigPath is set; it fills m_KeyWordList with pattern
 * text mapped to a bitmap. Each text change reads the caret's paragraph through GetFocuseLineText
 * and picks the earliest pattern match in each segment. AddPicture then trims the typed text with
 * SetString, inserts an image container tagged with the matched text and moves the leftover text
 * into a new run after it. GetAllText and GetAllTexts rebuild plain text by writing each
 * container's tag back in place of its image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Xml;

namespace SyvoRo.Windows.Controls
{
    public class RichTextBoxEx : RichTextBox
    {
        /// <summary>
        /// Keys are the formula texts from the config file and are used as regular expression
        /// patterns. A value is null when its image file was not found, and a match on such a key
        /// inserts nothing.
        /// </summary>
        private Dictionary<string, BitmapImage> m_KeyWordList = new Dictionary<string, BitmapImage>();

        List<BitmapImage> m_bitImages = new List<BitmapImage>();

        private string m_TextConfigPath;
        public event Action<Image, InlineUIContainer> AddImageEvent;

        public string TextConfigPath
        {
            get { return m_TextConfigPath; }
            set { m_TextConfigPath = value; }
        }


        /// <summary>
        /// Inserting at the caret raises TextChanged and may turn the new text into an image. Once
        /// an image has been inserted, the selection is collapsed onto the caret, and focus returns
        /// here so typing continues.
        /// </summary>
        public void AddString(string value)
        {            
            this.CaretPosition.InsertTextInRun(value); 
            if (m_NewLastInline != null && CaretPosition.GetPositionAtOffset(0, LogicalDirection.Forward) != null)
            {
                this.Selection.Select(CaretPosition.GetPositionAtOffset(0, LogicalDirection.Forward), CaretPosition.GetPositionAtOffset(0, LogicalDirection.Forward));
            }
            this.Focus();
        }

        public RichTextBoxEx()
        {
            this.IsDocumentEnabled = true;
            // Starting with one empty paragraph gives the caret a paragraph, which
            // GetFocuseLineText and GetAllText need.
            var doc  = new FlowDocument();
            var paragraph = new Paragraph();
            doc.Blocks.Add( paragraph);
            this.Document = doc;
            this.TextChanged += new TextChangedEventHandler(RichTextBoxEx_TextChanged);

            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(paste_Executed))); 
        }

        void RichTextBoxEx_TextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChange();
        }

        void paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Text replaces the selection as plain text without formatting, and the caret
            // collapses to its end; when the clipboard holds an image, this handler inserts
            // nothing.
            if (!Clipboard.ContainsImage())
            {
                TextRange textRange = new TextRange(this.Selection.Start, this.Selection.End);
                textRange.Text = (Clipboard.GetText());
                this.Selection.Select(textRange.End, textRange.End);
            }
        }

        private void OnTextChange()
        {
            List<String> strList = GetFocuseLineText();
            // Null means the caret is not inside a paragraph, so nothing is converted.
            if (strList != null)
            {
                foreach (string str in strList)
                {
                    string matchStr = "";
                    BitmapImage bitImage = getParallelismImage(str, ref matchStr);
                    if (bitImage != null)
                    {
                        m_bitImages.Add(bitImage);
                        AddPicture(bitImage, matchStr, str);
                    }
                }
            }
            
        }


        /// <summary>
        /// Removes every occurrence of value from the run that holds the caret; when the caret is
        /// not in a Run, nothing changes.
        /// </summary>
        public void ResetString(string value)
        {
            var run = this.CaretPosition.Parent as Run;
            if(run!=null)
            {
                run.Text = run.Text.Replace(value,"");
            }
        }

        private void resetNaxtText(Run valueRun)
        {
            // Blanks the given run and each Run after it, stopping at the first inline that is not
            // a Run, such as an image container, so images and any text beyond them stay.
            for (Run itemR = valueRun; itemR != null; itemR = itemR.NextInline as Run)
            {
                itemR.Text = "";
            }
        }

        public void SetString(string value,string matchStr)
        {
            var run = this.CaretPosition.Parent as Run;
            if (run != null)
            {
                // First case: the caret run holds the match plus more text. Example: the run
                // "ab(All, 3)" with matchStr "(All, 3)" is cut to "ab" at the first occurrence,
                // and every following run is blanked.
                if (run.Text.Length > matchStr.Length && run.Text.Contains(matchStr))
                {
                    
                    int matchIndex = run.Text.IndexOf(matchStr);
                    if (matchIndex > -1)
                    {
                        string replaceTxt = run.Text.Remove(matchIndex);
                        run.Text = replaceTxt;
                    }
                    resetNaxtText(run.NextInline as Run);
                }
                else
                {
                    // Otherwise the match may be spread over several runs. The loop walks back
                    // from the caret run through consecutive Runs and stops at an image container
                    // or at the paragraph start. itemList[0] is the caret run: earlier runs are
                    // blanked, the caret run gets value (the text before the match), and the runs
                    // after it are blanked.
                    List<Run> itemList = new List<Run>();
                    Inline itemInline = run;
                    StringBuilder SB = new StringBuilder();
                    while (itemInline != null && itemInline is Run)
                    {
                        Run item = itemInline as Run;
                        if (item != null)
                        {
                            itemList.Add(item);
                            SB.Insert(0, item.Text);
                        }
                        itemInline = item.PreviousInline;

                    }
                    SB.ToString().Replace(matchStr, "");
                    for (int i = 1; i < itemList.Count; i++)
                    {
                        itemList[i].Text = "";
                    }
                    if (itemList.Count > 0)
                    {
                        itemList[0].Text = value;
                        resetNaxtText(itemList[0].NextInline as Run);
                    }
                }
            }
        }



        private BitmapImage getParallelismImage(string value, ref string matchStr)
        {
            if (value == null)
            {
                return null;
            }
            // Starting at int.MaxValue lets the first match win, and a later key replaces it only
            // with a strictly smaller index. Example: keys "b" and "c" against "abc" match at 1
            // and 2, so "b" wins; on a tie, the key enumerated first stays. matchStr is left
            // unchanged when nothing matches.
            int index = int.MaxValue;
            BitmapImage result=null;
            foreach (string item in m_KeyWordList.Keys)
            {
                // Each key is treated as a pattern, so regex metacharacters in a formula are not
                // matched literally, and a key that is not a valid pattern throws.
                Match m = Regex.Match(value, item);
                if (m.Value != null && m.Value != "" && index > m.Index)
                {
                    index = m.Index;
                    matchStr = m.Value;
                    result = m_KeyWordList[item];
                }
            }          
           
            return result;
        }

        /// <summary>
        /// 查找关键字词
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private List<TextRange> FindAllMatchedTextRanges(string keyword)
        {
            // Finds every non-overlapping occurrence of keyword one text run at a time, so an
            // occurrence split across two runs is not found; keyword must be non-empty.
            List<TextRange> list = new List<TextRange>();
            TextPointer position = Document.ContentStart;
            StringBuilder buffer = new StringBuilder();
            while (position != null)
            {
                if (position.GetPointerContext(LogicalDirection.Forward)
                        == TextPointerContext.Text)
                { //遍历枚举document里所有的TextPointerContext.Text  
                    string text = position.GetTextInRun(LogicalDirection.Forward);
                    // After a hit at i, the search resumes at i plus the keyword length. Example:
                    // the run "aXaXa" with keyword "Xa" gives ranges at 1 and 3.
                    for (int i = 0; i < text.Length; i += keyword.Length)
                    {
                        i = text.IndexOf(keyword, i); // 查找关键字  
                        if (i == -1) //查找不到关键字
                        {
                            break;
                        }
                        TextPointer tpStart = position.GetPositionAtOffset(i);
                        TextPointer tpEnd = tpStart.GetPositionAtOffset(keyword.Length);
                        list.Add(new TextRange(tpStart, tpEnd));
                    }
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward); //调到下一个TextPointerContext  
            }
            return list;
        }

        /// <summary>
        /// 查找关键字符，匹配 (All, {0})
        /// </summary>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        private List<TextRange> FindKeyWord(string keyWord)
        {
            TextRange documentTextRange = new TextRange(Document.ContentStart, Document.ContentEnd);
            // Parentheses are escaped, and then both {0} and {1} become \d+, so "(All, {0})"
            // becomes a pattern that matches "(All, 12)". Any other braces in keyWord must be
            // doubled, or string.Format throws.
            string findString = keyWord.Replace("(", @"\(").Replace(")", @"\)");

            findString = string.Format(findString, @"\d+", @"\d+");
            Regex regexText = new Regex(findString);
            // Only the first match in the whole document is used, and FindAllMatchedTextRanges
            // then searches for its exact text everywhere.
            var match = regexText.Match(documentTextRange.Text);

            var value = match.Value;

            List<TextRange> result = new List<TextRange>();
            if (!string.IsNullOrEmpty(value))
            {
                result = FindAllMatchedTextRanges(value);
            }
            return result;
        }

        /// <summary>
        /// The run created most recently after an image; AddString uses it only to know whether any
        /// image has been inserted.
        /// </summary>
        Inline m_NewLastInline;
        private void AddPicture(BitmapImage mapImage,string tagValue,  string text)
        {
            this.BeginChange();
            if (mapImage == null)
            {
                return;
            }
            int matchIndex = text.IndexOf(tagValue);
            if (matchIndex > -1)
            {
                Image im = new Image();
                 im.IsEnabled = true;
                 im.Source = mapImage;
                 im.Height=24;
                 im.Width=24;

                 string[] strArray = text.Split(new string[] { tagValue }, StringSplitOptions.None);
                 int inputIndex = text.IndexOf(tagValue);
               
                if (strArray != null && strArray.Length > 0)
                {
                    // Cuts the typed text in the caret's run back to strArray[0], the part before
                    // the first occurrence of the tag.
                    SetString(strArray[0], tagValue);  
                    // The container is inserted at the document end and tagged with the matched
                    // text, so GetAllText and GetAllTexts can restore that text.
                    InlineUIContainer con = new InlineUIContainer(im, this.CaretPosition.DocumentEnd);
                    con.Tag = tagValue;                   
                    if (AddImageEvent != null)
                    {
                        AddImageEvent(im, con);
                    }
                    // inputIndex equals strArray[0].Length, so this removes the prefix plus the
                    // tag from index 0 and keeps what follows. Example: "ab(All, 3)cd" with the
                    // tag "(All, 3)" gives Remove(0, 10), which leaves "cd" in a run placed right
                    // after the image, with the caret at its start.
                    Run newRun = new Run(text.Remove(inputIndex-strArray[0].Length, tagValue.Length+strArray[0].Length), con.ContentEnd);
                    this.Selection.Select(newRun.ContentStart, newRun.ContentStart);
                    m_NewLastInline = newRun;
                }

                

            }
            this.EndChange();
        }

        public string GetAllText()
        {
            StringBuilder sb = new StringBuilder();
            // Reads only the caret's paragraph. A container without a tag adds nothing, and other
            // kinds of inline are skipped.
            foreach (var itemLine in CaretPosition.Paragraph.Inlines)
            {
                if (itemLine is Run)
                {
                    sb.Append(((Run)itemLine).Text);
                }
                else if (itemLine is InlineUIContainer)
                {
                    object value = ((InlineUIContainer)itemLine).Tag;
                    if (value != null)
                    {
                        sb.Append(value.ToString());
                    }
                }
                
            }
            return sb.ToString();
        }

        private BitmapImage GetKeyWordImage(string keyWord)
        {
            // Returns null both for an unknown key and for a key whose image file was missing.
            BitmapImage result;
            if (m_KeyWordList.TryGetValue(keyWord, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// 获得段落文字
        /// </summary>
        /// <returns></returns>
        public string GetAllTexts()
        {
            StringBuilder sb = new StringBuilder();
            FlowDocument document = this.Document;
            // Every block must be a Paragraph because the foreach casts each one; a list or table
            // block would throw.
            foreach (Paragraph item in document.Blocks)
            {
                foreach (var itemLine in item.Inlines)
                {
                    Run run = itemLine as Run;
                    if (run != null)
                    {
                        sb.Append(run.Text);
                    }
                    else if (itemLine is InlineUIContainer&&((InlineUIContainer)itemLine).Tag !=null)
                    {
                        sb.Append(((InlineUIContainer)itemLine).Tag.ToString());
                    }

                }
            }
            return sb.ToString();
        }



        /// <summary>
        /// 获得焦点所在行的文本列表
        /// </summary>
        /// <returns></returns>
        public List<String> GetFocuseLineText()
        {          
            // Image containers are numbered 1, 2, 3 in paragraph order, whether or not the
            // segments end up in the result.
            int formulCount = 1;
            List<String> result=new List<string>();
            Paragraph paragraph=CaretPosition.Paragraph;
            if (paragraph == null)
            {
                return null;
            }
                      
            StringBuilder sb = new StringBuilder();

            // Runs are joined into one segment, and image containers do not end a segment, so
            // "ab", an image and "cd" yield "abcd". Any other kind of inline closes the current
            // segment.
            for (int i = 0; i < paragraph.Inlines.Count; i++)
            {
                var itemLine = paragraph.Inlines.ToArray()[i];
                itemLine.BaselineAlignment = BaselineAlignment.Center;
                Run run = itemLine as Run;
                if (run != null)
                {
                    sb.Append(run.Text);
                }
                else if (itemLine is InlineUIContainer)
                {
                    var itemUIContainer = itemLine as InlineUIContainer;
                    if (itemUIContainer != null)
                    {
                        var image = itemUIContainer.Child as Image;
                        if (image != null)
                        {
                            // On the first visit, the image is detached and wrapped in a Grid of
                            // the same size with a centered number on top; IsHitTestVisible false
                            // lets clicks reach the image.
                            itemUIContainer.Child = null;
                            Grid grid = new Grid();
                            grid.Children.Add(image);
                            TextBlock tb = new TextBlock();
                            tb.VerticalAlignment = VerticalAlignment.Center;
                            tb.HorizontalAlignment = HorizontalAlignment.Center;
                            tb.Text = formulCount.ToString();
                            tb.IsHitTestVisible = false;
                            grid.Width  = image.Width;
                            grid.Height = image.Height;
                            grid.Children.Add(tb);
                            itemUIContainer.Child = grid;

                        }
                        else
                        {
                            var grid = itemUIContainer.Child as Grid;
                            if (grid != null)
                            {
                                // Later visits only renumber, which relies on the TextBlock being
                                // the Grid's second child, as built above.
                                var tb = grid.Children[1] as TextBlock;
                                if (tb != null)
                                {
                                    tb.Text = formulCount.ToString();                                
                                }
                                    
                            }
                        }
                    }
                    formulCount++;
                }
                else
                {
                    result.Add(sb.ToString());
                    sb = new StringBuilder();
                }
            }
            result.Add(sb.ToString());

            // When the character before the caret is not text, for example right after an image or
            // at the paragraph start, the segments are dropped. Only the last inline's text is
            // returned, and only if that inline is a Run: a last run "xy" gives ["xy"].
            if (CaretPosition.GetPointerContext(LogicalDirection.Backward) != TextPointerContext.Text)
            {
                result = new List<string>();
                if (paragraph.Inlines.Count > 0)
                {
                    var itemLine = paragraph.Inlines.ToArray()[paragraph.Inlines.Count - 1];
                    Run run = itemLine as Run;
                    if (run != null)
                    {
                        result.Add(run.Text);
                    }
                }
             
                return result;
            }
            return result;
        }

        /// <summary>
        /// 加载config文件
        /// </summary>
        public void LoadConfig()
        {
            // Any failure, such as a missing file or a subItem without formula or ImageName, stops
            // loading silently and keeps the entries added so far.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(m_TextConfigPath);

                XmlElement root=xmlDoc.DocumentElement;
               // Each subItem child of the root needs formula and ImageName children. The formula
               // text becomes the key, the image is looked up under the application's
               // Images\ExpressionImage folder, and a duplicate formula keeps its first entry.
               XmlNodeList xNodeList = root.SelectNodes("subItem");
               foreach (XmlElement itemNode in xNodeList)
               {

                   XmlNode xNode = itemNode.SelectSingleNode("formula");
                   string itemValue = xNode.InnerText;

                   xNode=itemNode.SelectSingleNode("ImageName");
                   string imageUrl = WelneTro.Services.UiServices.Path.AppPath + @"\Images\ExpressionImage\" + xNode.InnerText;
                   BitmapImage image = null;
                   if(File.Exists( imageUrl))
                   {
                       image = new BitmapImage(new Uri(imageUrl));
                   }
                   if (!m_KeyWordList.ContainsKey(itemValue))
                   {
                       m_KeyWordList.Add(itemValue,image);
                   }
               }            
            }
            catch
            { }
        }

    }






}
