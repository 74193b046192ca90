using System;
using System.Globalization;

namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// The message being sent and received by FlightGear.
    /// The message normally has the format
    /// "doubleValue1 \t doubleValue2 \t ..."
    /// The message being sent must follow the protocol used in FlightGear
    /// </summary>
    public class FGMessage
    {
        private string message;
        /// <summary>
        /// A fixed "." decimal separator and no grouping keep the text independent of the machine's
        /// culture, as FlightGear expects.
        /// </summary>
        private NumberFormatInfo fgProvider = new NumberFormatInfo();

        public FGMessage()
        {
            message = null;
            fgProvider.NumberDecimalSeparator = ".";
            fgProvider.NumberGroupSeparator = "";
        }

        public FGMessage(string m)
        {
            message = m;
            fgProvider.NumberDecimalSeparator = ".";
            fgProvider.NumberGroupSeparator = "";
        }

        /// <summary>
        /// Returns the message, it should be a string coming from FlightGear
        /// </summary>
        /// <returns>The message</returns>
        public string GetMessage()
        {
            return message;
        }

        /// <summary>
        /// Retrieves a double from the message
        /// </summary>
        /// <returns>A Double coming from FlightGear</returns>
        public double GetFloat()
        {
            string value;
            if (message.IndexOf('\t') > 0)
            {
                value = message.Substring(0, message.IndexOf('\t'));
                message = message.Substring(message.IndexOf('\t') + 1);
            }
            else
            {
                value = message;
                message = null;
            }
            // A null message makes IndexOf throw before this point. An empty or non-numeric field
            // throws FormatException.
            return Convert.ToDouble(value, fgProvider);
        }

        /// <summary>
        /// Adds a string value to the message
        /// </summary>
        /// <param name="s">The String to add</param>
        public void AddString(string s)
        {
            // The first value starts the message. Every later value is preceded by a tab.
            if (message == null) message = s ?? "";
            else message = message + '\t' + s;
        }

        /// <summary>
        /// Adds a Double value to the message
        /// </summary>
        /// <param name="d">The Double to add</param>
        public void AddString(double d)
        {
            if (message == null) message = d.ToString(fgProvider) ?? "";
            else message = message + '\t' + d.ToString(fgProvider);
        }

        public void AddFloat(double d)
        {
            if (message == null) message = Convert.ToString(d, fgProvider) ?? "";
            else message = message + '\t' + Convert.ToString(d, fgProvider);
        }

        public void AddLineSeparator()
        {
            // Ends a record with '\n'. On an empty message the record is just the newline.
            if (message == null) message = "\n";
            else message = message + '\n';
        }
    }
}
