using System;
using System.IO.Ports;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Preferencias.Sistema.Servico;
using PelnoDex.Domain.Entities.Operacao.Ralbeto;
using SqlCommand = Veltatec.Data.Framework.SqlCommand;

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

        /// <summary>
        /// The automatic service's round: sends the oldest queued automatic RALBETO (one per call) to
        /// each of its phones through the company's modem port, and marks it sent or failed. False
        /// means the queue is empty or the message failed.
        /// </summary>
        public static bool SendBySevicoAutomatico()
        {
            var ralbetoVO = new RalbetoVO();
            var ralbeto = EntityUtils.GetAll<RalbetoVO>(ralbetoVO,
                ExpressionList.New(() => ralbetoVO.Id, () => ralbetoVO.Empresa.Id, () => ralbetoVO.RalbetoTo, () => ralbetoVO.Mensagem),
                DetachedCriteria.New(() => ralbetoVO.IsAutomatico == true && ralbetoVO.IsEnviado == false && ralbetoVO.IsErroEnvio == false),
                SqlCommand.OrderBy.New(() => ralbetoVO.Id),
                1).FirstOrDefault();
            if (ralbeto == null)
                return false;

            try
            {
                string porta = PreferenciaEmpresaServicoBusiness.GetPortaCOMSMS(ralbeto.Empresa);
                if (StringUtils.IsEmpty(porta))
                    throw new Exception("Porta COM de RALBETO não configurada.");

                foreach (string telefone in ralbeto.RalbetoTo.Split(';').Where(x => !StringUtils.IsEmpty(x)))
                    EnviarMenssagem(StringUtils.OnlyNumericChars(telefone), porta, ralbeto.Mensagem);

                RalbetoBusiness.SalvarRalbetoSuccessful(ralbeto);
                return true;
            }
            catch (Exception ex)
            {
                RalbetoBusiness.SalvarRalbetoErro(ralbeto, ex.Message);
                return false;
            }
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
