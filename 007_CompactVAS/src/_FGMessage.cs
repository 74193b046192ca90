using System;
using System.Globalization;

namespace CompactVAS
{
    /// <summary>
    /// Clase que abstrae el formato del mensaje de Flight Gear
    /// </summary>
    
    public class _FGMessage
    {
        #region Atributos
        private string _message;     //Default: vacïo
        private NumberFormatInfo fgprovider = new NumberFormatInfo();   //proveedor de formato para float
        #endregion Atributos

        #region Constructores
        public _FGMessage()
        {
            _message = null;
            // A fixed "." decimal separator and no grouping keep formatting and parsing the same
            // on any machine culture, so 1234.5 is written "1234.5" and never "1.234,5".
            fgprovider.NumberDecimalSeparator = ".";
            fgprovider.NumberGroupSeparator = "";
        }

        public _FGMessage(string m)
        {
            _message = m;
            fgprovider.NumberDecimalSeparator = ".";
            fgprovider.NumberGroupSeparator = "";
        }
        #endregion Constructores

        #region Métodos

        // Devuelve el mensaje tal y como está, incluido el formato
        public string String()
        {
            return _message;
        }
        
        // Extrae un float del principio del mensaje, eliminándolo a su vez
        public double GetFloat()
        {
            string d;
            // A tab at position 0 is not treated as a separator, so the whole rest is parsed as
            // one field. Taking the last field sets the message to null, and a further call then
            // throws on IndexOf.
            if (_message.IndexOf('\t') > 0)
            {
                d = _message.Substring(0, _message.IndexOf('\t'));
                _message = _message.Substring(_message.IndexOf('\t') + 1);
            }
            else
            {
                d = _message;
                _message = null;
            }
            return Convert.ToDouble(d,fgprovider);
        }


        // Añadir una nueva cadena
        public void AddString(string s)
        {
            // The first field gets no leading tab, and a null first string becomes empty.
            if (_message == null) _message = s ?? "";
            else _message = _message + '\t' + s;
        }

        // Añadir un nuevo float
        public void AddFloat(double d)
        {
            if (_message == null) _message = Convert.ToString(d,fgprovider);
            else _message = _message + '\t' + Convert.ToString(d,fgprovider);
        }

        //Añadir separador de línea
        public void AddLineSeparator()
        {
            // The line end is appended with no tab before it, so the last field carries no
            // trailing separator.
            if (_message == null) _message = "\n";
            else _message = _message + '\n';
        }

        #endregion Métodos
    }
}
