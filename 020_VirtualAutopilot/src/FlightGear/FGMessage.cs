using System;
using System.Globalization;

namespace VirtualAutopilot.FlightGear
{
    /// --------------------------------------------------------------------
    /// Allows the telnet protocol message building
    /// --------------------------------------------------------------------
    public class FGMessage
    {
        /// <summary>
        /// Tab-separated values. A null message means nothing has been added yet.
        /// </summary>
        private string message;

        private NumberFormatInfo fgProvider = new NumberFormatInfo();

        public FGMessage()
        {
            message = null;
            //
            // Adding new properity of fgProvider so the FlightGear is capable to read well the number
            // i.e.: if - 0,00000  ===> chanfge to 0.00000
            //
            fgProvider.NumberDecimalSeparator = ".";
            // A dot decimal separator and no grouping make the numbers culture-independent, so
            // 1234.5 is written "1234.5" rather than "1.234,5".
            fgProvider.NumberGroupSeparator = "";
        }

        public FGMessage(string m)
        {
            message = m; //Copys the string m in message
            //
            // Adding new properity of fgProvider so the FlightGear is capable to read well the number
            // i.e.: if - 0,00000  ===> chanfge to 0.00000
            //
            fgProvider.NumberDecimalSeparator = ".";
            fgProvider.NumberGroupSeparator = "";
        }

        public string GetMessage()
        {
            return message;
        }

        /// <summary>
        /// Consumes the first tab-separated field and returns it as a number. When no tab follows,
        /// the whole message is used and message becomes null. A tab at index 0 is not treated as a
        /// separator.
        /// </summary>
        public double GetFloat()
        {
            string sub;

            // If there are multiple numbers
            if (message.IndexOf('\t') > 0)
            {
                sub = message.Substring(0, message.IndexOf('\t'));
                message = message.Substring(message.IndexOf('\t') + 1);
            }
            // Single number in message, no separators
            else
            {
                sub = message;
                message = null;
            }

            return Convert.ToDouble(sub, fgProvider);
        }

        public void AddString(string s)
        {
            if (message == null)
                message = s ?? "";
            else
                message = message + '\t' + s;
        }

        public void AddString(double d)
        {
            if (message == null)
                message = d.ToString(fgProvider);
            else
                message = message + '\t' + d.ToString(fgProvider);
        }

        public void AddFloat(double d)
        {
            if (message == null)
                message = d.ToString(fgProvider);
            else
                message = message + '\t' + d.ToString(fgProvider);
        }

        public void AddLineSeparator()
        {
            if (message == null)
                message = "\n";
            else
                message = message + '\n';
        }
    }
}
