/*
 * Shows a string in a TextBlock with every occurrence of Key drawn in HighLightColor. Setting
 * MyText triggers a callback that clears the inlines and rebuilds them, adding plain text between
 * matches and a colored Run for each match. Changing Key or HighLightColor alone does not rebuild,
 * so Key should be set before MyText.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace AlriRa.Teacher.Windows.Controls
{
    public class HighLightWithKeyControl : TextBlock
    {
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public Brush HighLightColor
        {
            get { return (Brush)GetValue(HighLightColorProperty); }
            set { SetValue(HighLightColorProperty, value); }
        }

        public string MyText
        {
            get { return (string)GetValue(MyTextProperty); }
            set { SetValue(MyTextProperty, value); }
        }

        /// <summary>
        /// Has no change callback, so a new Key only shows after MyText changes.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(string), typeof(HighLightWithKeyControl), new PropertyMetadata(null));

        public static readonly DependencyProperty HighLightColorProperty = DependencyProperty.Register("HighLightColor", typeof(Brush), typeof(HighLightWithKeyControl), new PropertyMetadata("#5C9DFA".ToBrush()));

        /// <summary>
        /// The callback on MyText is the only point where the displayed inlines are rebuilt.
        /// </summary>
        public static readonly DependencyProperty MyTextProperty = DependencyProperty.Register("MyText", typeof(string), typeof(HighLightWithKeyControl), new PropertyMetadata("", new PropertyChangedCallback(TextPropertyChangedCallback)));

        private static void TextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as HighLightWithKeyControl;
            // By the time the callback runs, MyText already holds the new value.
            var oldText = myControl.MyText;
            //先清空控件
            myControl.Inlines.Clear();
            myControl.setHighLightUI(oldText);
        }

        private void setHighLightUI(string text)
        {
            //先处理text的逻辑
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // With no key, the whole text is shown unhighlighted.
            if (string.IsNullOrEmpty(Key))
            {
                this.Text = text;
                return;
            }

            // For "abcab" with Key "ab": a match at 0 adds a highlight and moves to 2. The match
            // at 3 then adds "c" and a highlight and moves to 5. No further match remains and
            // nothing is left, so the loop ends.
            int startPos = 0;
            while (true)
            {
                var index = text.IndexOf(Key, startPos);
                var end = index < 0 ? text.Length : index;
                var notHighLight = end - startPos;

                if (notHighLight > 0)
                {
                    var item = text.Substring(startPos, notHighLight);
                    this.Inlines.Add(item);
                }

                if (index < 0)
                {
                    break;
                }

                var highText = new Run { Text = Key, Foreground = HighLightColor };
                this.Inlines.Add(highText);

                // Skipping past the whole match keeps matches from overlapping: "aaa" with "aa"
                // gives one highlight followed by a plain "a".
                startPos = index + Key.Length;
            }
        }
    }
}
