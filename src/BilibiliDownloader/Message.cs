/*
 * Read-only pair of a text and the Brush to draw it with; the constructor sets both once.
 */
using System.Windows.Media;

namespace BilibiliDownloader
{
    public class Message
    {
        private string text;
        public string Text { get { return text; } }
        private Brush messageBrush;
        public Brush MessageBrush { get { return this.messageBrush; } }

        public Message(string _text, Brush _messageBrush)
        {
            this.text = _text;
            this.messageBrush = _messageBrush;
        }
    }
}
