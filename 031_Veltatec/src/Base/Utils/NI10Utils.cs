/*
 * Two character-shifting string transforms. Criptografa shifts every character of a padded,
 * length-tagged copy of the input by an amount derived from the input, then reverses the result.
 * CriptografaSAFE and DescriptografaSAFE form a reversible pair that shift by a fixed 30 code
 * units in opposite directions and reverse the character order.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class NI10Utils
    {
        public static String Criptografa(String pTexto)
        {
            String _cTextoCriptografado = "";
            String _cTextoResultado = "";
            String _cAux = "kdsklasddskadsjksdfjksdf89289n894kljafldasdlkliowuidsnmhf3278jhsd782389jksd89238923jkdsa8923j238923jd8923892389ds8923ajksdjk23sdjk";
            String _cTextoVirtual;
            Int32 _nI;
            // The shift is the input length plus the numeric value of its first character, so that
            // character must be a digit or Convert.ToInt32 throws FormatException; for 5ab the
            // shift is 3 + 5 = 8.
            var _nVal = pTexto.Length + Convert.ToInt32(StringUtils.Left(pTexto, 1));

            // The input is joined with the fixed padding and passed through StringUtils.Left with
            // 126. The shift amount is appended as text before every character is shifted.
            _cTextoVirtual = StringUtils.Left(pTexto + _cAux, 126) + _nVal;

            for (_nI = 1; _nI <= _cTextoVirtual.Length; _nI++)
            {
                char _cvar = Convert.ToChar(_cTextoVirtual.Substring(_nI - 1, 1));
                _cvar = Convert.ToChar(Convert.ToInt32(_cvar) + _nVal);
                _cTextoCriptografado += Convert.ToString(_cvar);
            }

            for (_nI = _cTextoVirtual.Length; _nI >= 1; _nI--)
            {
                String _cvar2;
                _cvar2 = _cTextoCriptografado.Substring((int)(_nI - 1), 1);
                _cTextoResultado = _cTextoResultado + _cvar2;
            }

            return _cTextoResultado;
        }
        public static String CriptografaSAFE(String pTexto)
        {
            String _cTextoCriptografado = "";
            String _cTextoResultado = "";
            String _cAux = "";
            String _cTextoOriginal = "";
            char _cLetra;
            int _nI = 0;

            // Uppercasing cannot be undone, so DescriptografaSAFE returns the uppercase form. AB
            // shifts to _` and reverses to `_.
            _cTextoOriginal = pTexto.ToUpper();
            for (_nI = 1; _nI <= _cTextoOriginal.Length; _nI++)
            {
                _cLetra = Convert.ToChar(_cTextoOriginal.Substring(_nI - 1, 1));
                _cLetra = Convert.ToChar(Convert.ToInt32(_cLetra) + 30);
                _cTextoCriptografado += Convert.ToString(_cLetra);
            }

            for (_nI = _cTextoOriginal.Length; _nI >= 1; _nI--)
            {
                _cAux = _cTextoCriptografado.Substring((_nI - 1), 1);
                _cTextoResultado = _cTextoResultado + _cAux;
            }
            return _cTextoResultado;
        }
        public static String DescriptografaSAFE(String pTexto)
        {
            String _cTextoOriginal = "";
            String _cTextoResultado = "";

            for (Int32 _nI = pTexto.Length; _nI >= 1; _nI--)
            {
                String _cAux = pTexto.Substring(_nI - 1, 1);
                _cTextoOriginal += _cAux;
            }

            for (Int32 _nI = 1; _nI <= pTexto.Length; _nI++)
            {
                char _cLetra = Convert.ToChar(_cTextoOriginal.Substring(_nI - 1, 1));
                // Undoes the shift after reversing the text back; a character below code 30 makes
                // Convert.ToChar throw OverflowException.
                _cLetra = Convert.ToChar(Convert.ToInt32(_cLetra) - 30);
                _cTextoResultado += Convert.ToString(_cLetra);
            }

            return _cTextoResultado;
        }


    }
}
