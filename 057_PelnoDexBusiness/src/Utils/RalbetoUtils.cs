using System.IO.Ports;

namespace PelnoDex.Business.Utils
{
    public static class RalbetoUtils
    {
        /// <summary>
        /// Returns true once the commands are written. No modem reply is read, so true does not
        /// mean the RALBETO was delivered.
        /// </summary>
        public static bool EnviarMenssagem(string telefone, string portName, string mensagem)
        {
            SerialPort serialPort = ConfigureSerialPort(portName);
            serialPort.Open();
            if (serialPort.IsOpen)
            {
                serialPort.WriteLine("AT\r");
                // Switches the modem to text mode, so the message can be sent as plain characters.
                serialPort.WriteLine("AT+CMGF=1\r");
                serialPort.WriteLine("AT+CMGS=\"" + telefone + "\"");
                // Character 26 (Ctrl+Z) ends the message body and tells the modem to send it.
                serialPort.WriteLine(mensagem + ((char)26));
                serialPort.Close();
                return true;
            }
            return false;
        }

        private static SerialPort ConfigureSerialPort(string portCom)
        {
            // Opens at 9600 baud, 8 data bits, no parity and one stop bit, with RTS/CTS handshake
            // and DTR raised.
            return new SerialPort()
            {
                PortName = portCom,
                BaudRate = 9600,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.RequestToSend,
                DtrEnable = true,
                RtsEnable = true
            };
        }
    }
}
