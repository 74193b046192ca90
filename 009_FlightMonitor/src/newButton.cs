using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace FlightMonitor
{
    /// <summary>
    /// A button that asks for confirmation: the first click shows "OK?", the second raises
    /// AcceptedClick. Error() marks it red until it is accepted again.
    /// </summary>
    public class newButton : Button
    {
        public event EventHandler AcceptedClick;
        private object caption;

        protected override void OnClick()
        {
            base.OnClick();
            if (caption == null)
            {
                caption = Content;
                Content = "OK?";
                return;
            }
            Content = caption;
            caption = null;
            ClearValue(BackgroundProperty);
            if (AcceptedClick != null)
                AcceptedClick(this, EventArgs.Empty);
        }

        public void Error()
        {
            Background = new SolidColorBrush(Colors.Red);
        }
    }
}
