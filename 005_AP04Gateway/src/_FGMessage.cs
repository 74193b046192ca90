using System;
using System.Globalization;

namespace AP04_Gateway
{
    //CLASSE PER CREARE STRINGHE ASCII CHE FG PUO' LEGGERE
    public class _FGMessage
    {
        string _message;
        /// <summary>
        /// The decimal point is fixed as "." with no group separator, so values are written and
        /// parsed the same way whatever the machine locale is.
        /// </summary>
        System.Globalization.NumberFormatInfo fgprovider = new System.Globalization.NumberFormatInfo();

        public _FGMessage()    //costruttore
        {
            _message = null;
            fgprovider.NumberDecimalSeparator = ".";
            fgprovider.NumberGroupSeparator = "";
        }

        //costruttore 2
        public _FGMessage(string m)
        {
            _message = m;
            fgprovider.NumberDecimalSeparator = ".";
            fgprovider.NumberGroupSeparator = "";
        }

        //return string
        public string String() { return _message; }

        //ritorna numero in float
        public double GetFloat()
        {
            string s;
            //prende una stringa che finisce col tab
            if (_message.IndexOf('\t') > 0)
            {
                s = _message.Substring(0, _message.IndexOf('\t'));
                _message = _message.Substring(_message.IndexOf('\t') + 1);
            }
            else
            {
                s = _message;
                _message = null;
            }
        
            //converte la stringa in un double e la ritorna
            return Convert.ToDouble(s, fgprovider); 
        }

        //aggiunge la stringa pulita al messaggio da inviare a FG
        public void AddString(string s)
        {
            // Fields are joined with tabs, and AddLineSeparator ends the line with a single
            // newline.
            if (_message == null) _message = s;
            else _message += '\t' + s;
        }

        //aggiunge un numero alla stringa (converte ! )
        public void AddFloat(double d)
  {
      if (_message == null) _message = Convert.ToString(d, fgprovider);
      else _message += '\t' + Convert.ToString(d, fgprovider);
  }

        //metodo per mandare a capo
        public void AddLineSeparator()
        {
            if (_message == null) _message = new string('\n', 1);
            else _message += new string('\n', 1);
        }
    }
}
