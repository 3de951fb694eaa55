/*
 * Base integrator that talks to a device over a serial port or a TCP socket, picked by
 * tipoConexao. Subclasses set up the connection, send commands through EnviarComando and override
 * the reply readers; operations they don't override throw NotImplementedException. The
 * isAguardandoResposta flag stays set while a command is in flight, so DoStop can poll until the
 * exchange ends before it marks the integrator stopped. Command errors are logged and then raised
 * through RespostaComandoError.
 */
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Enums;
using Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator;
using Veltatec.Bombas.Monitor.Utils;
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator
{
    public class Tecnologia : ITecnologia
    {
        protected Form owner;
        /// <summary>
        /// Set by EnviarComando and cleared in its finally blocks, so a failed send or read never
        /// leaves it stuck at true.
        /// </summary>
        private bool isAguardandoResposta;
        protected int timeoutSerialPort;
        protected string respostaSerialPort = String.Empty;
        protected SerialPort serialPort;

        protected Socket socket;

        //# Events #----------------

        //Ocorre quando o equipamento inicia o envio do abastecimento
        public event EventHandler RespostaAbastecimentoInit;

        //Ocorre quando o equipamento finaliza o envio do abastecimento
        public event EventHandler<LeituraAbastecimentoEventArgs> RespostaAbastecimentoFinally;

        //Ocorre quando o equipamento envia uma resposta de erro
        public event EventHandler<ErroRespostaComandoEventArgs> RespostaComandoError;

        //# Properties #----------------

        protected TipoConexaoEnum tipoConexao;
        public IAplicacao Aplicacao
        {
            get { return aplicacao; }
        }

        public bool IsComunicando
        {
            get { return GetIsComunicando(); }
        }

        public bool IsAguardandoResposta
        {
            get { return GetIsAguardandoResposta(); }
        }

        public bool IsStopped { get; private set; }

        protected IAplicacao aplicacao;

        protected string resposta;

        //# Methods #----------------

        public virtual void AbrirConexao()
        {
            // aplicacao is never assigned in this class, so a subclass must set it before calling
            // this.
            if (aplicacao == null)
                throw new InvalidOperationException("Falha ao criar classe integradora com o Sistema Gestor.");

            aplicacao.TestarConexao();
        }

        public virtual void FecharConexao()
        {
            // Any exception while closing is swallowed, so closing never throws, even when the
            // channel is already half closed.
            try
            {
                // If tipoConexao matches neither case, nothing is closed.
                switch (tipoConexao)
                {
                    case TipoConexaoEnum.PortaSerial:
                        FecharPortaSerial();
                        break;

                    case TipoConexaoEnum.SocketTCP:
                        FecharSocket();
                        break;
                }
            }
            catch
            {

            }
        }

        public virtual void LerAbastecimento()
        {
            throw new NotImplementedException();
        }

        public virtual bool LerAbastecimento(string numeroRegistroInicial, string numeroRegistroFinal, out string mensagem)
        {
            throw new NotImplementedException();
        }

        public virtual bool AlterarPreco(string bico, decimal preco, out string mensagem)
        {
            throw new NotImplementedException("Função não suportada para automação " + ToString() + ".");
        }

        public virtual bool LerIdentificador(out string cartaoId, out string mensagem)
        {
            throw new NotImplementedException();
        }

        public virtual bool GravarIdentificador(string cartaoId, string registroId, out string registroIdOut, out string mensagem)
        {
            throw new NotImplementedException();
        }

        public virtual bool ApagarIdentificador(string cartaoId, string registroId, out string mensagem)
        {
            throw new NotImplementedException();
        }

        protected void OnRespostaAbastecimentoInit(EventArgs e)
        {
            RespostaAbastecimentoInit?.Invoke(this, e);
        }

        protected void OnRespostaAbastecimentoFinaly(LeituraAbastecimentoEventArgs e)
        {
            RespostaAbastecimentoFinally?.Invoke(this, e);
        }

        protected void OnErroRespostaComando(ErroRespostaComandoEventArgs e)
        {
            // A LogUtils overload is chosen by what the args carry: the exception when there is
            // one, otherwise the Erro text.
            if (e.Exception != null)
                LogUtils.WriteLog(e.Metodo, e.Exception);
            else
                LogUtils.WriteLog(e.Metodo, e.Erro, string.Empty);

            RespostaComandoError?.Invoke(this, e);
        }

        protected virtual void ConfigurarPortaSerial()
        {
            var portaSerial = Preferences.PortaSerial;

            try
            {
                // Closes any earlier open port first, so reconfiguring does not leave two handles
                // on the same device.
                FecharPortaSerial();
                // Fixed at 9600 baud, 8 data bits, no parity, one stop bit, with 500 ms read and
                // write timeouts; the port is created here but not opened.
                serialPort = new SerialPort(portaSerial,
                      9600,
                      Parity.None,
                      8,
                      StopBits.One)
                {
                    Handshake = Handshake.None,
                    WriteTimeout = 500,
                    ReadTimeout = 500
                };

                serialPort.ErrorReceived += SerialPort_ErrorReceived;
            }
            catch (Exception ex)
            { throw new Exception(String.Format("Erro ao abrir porta serial {0}:\n{1}", portaSerial, ex.Message)); }
        }

        protected virtual void ConfigurarSocket()
        {
            try
            {
                FecharSocket();
                // The new socket is not yet connected, so GetIsComunicando reports false until
                // something connects it.
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (Exception ex)
            { throw new Exception(String.Format("Erro ao conectar no host :{0}, porta {1}:\n{2}",
                Preferences.SocketTCP, Preferences.PortaSocketTCP, ex.Message)); }
        }

        protected virtual String EnviarComando(String comando, bool isAguardarResposta = true)
        {
            // Set before sending, so a poller such as AguardarResposta sees the command as pending
            // for the whole exchange.
            isAguardandoResposta = isAguardarResposta;
            String ret = null;

            // Returns null when no reply is awaited or when tipoConexao is neither serial nor TCP.
            switch (tipoConexao)
            {
                case TipoConexaoEnum.PortaSerial:
                    try
                    {
                        // Drops stale bytes left from an earlier exchange, so the reply that is
                        // read belongs to this command.
                        serialPort.DiscardInBuffer();
                        serialPort.Write(comando);
                        
                        if (isAguardarResposta)
                            ret = GetRespostaSerialPort();
                    }
                    finally
                    {
                        isAguardandoResposta = false;
                    }
                    break;

                case TipoConexaoEnum.SocketTCP:
                    try
                    {
                        // The command string is ASCII-encoded; any non-ASCII character is sent as
                        // '?'.
                        socket.Send(Encoding.ASCII.GetBytes(comando));
                       
                        if (isAguardarResposta)
                            ret = GetRespostaSocket();
                    }
                    finally
                    {
                        isAguardandoResposta = false;
                    }
                    break;
            }

            return ret;
        }

        protected virtual String GetRespostaSerialPort()
        {
            throw new NotImplementedException();
        }

        protected virtual String GetRespostaSocket()
        {
            try
            {
                // A single Receive of at most 1024 bytes: a longer reply, or one that arrives in
                // several segments, comes back only in part.
                Byte[] bytesReceived = new Byte[1024];
                int bytes = socket.Receive(bytesReceived);

                return Encoding.ASCII.GetString(bytesReceived, 0, bytes);
            }
            catch
            { throw; }
        }

        private void FecharPortaSerial()
        {
            // The null-conditional with ?? false makes a port that is null or already closed a
            // no-op.
            if (serialPort?.IsOpen ?? false)
                serialPort.Close();
        }

        private void FecharSocket()
        {
            if (socket?.Connected ?? false)
            {
                // Shuts down both directions before Close, and only when Connected, so an
                // unconnected socket is left alone.
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            }
        }

        protected virtual bool GetIsComunicando()
        {
            // A non-null serial port takes precedence whatever tipoConexao says; the socket is
            // checked only when no serial port exists.
            if (serialPort != null)
                return serialPort.IsOpen;
            else
                return (socket?.Connected ?? false);
        }

        private bool GetIsAguardandoResposta()
        {
            // If the channel is gone no reply can arrive, so the flag is reset here to stop
            // waiters from looping on a dead connection.
            if (!IsComunicando)
            {
                isAguardandoResposta = false;
                return false;
            }

            return isAguardandoResposta;
        }

        protected bool DoStop()
        {
            // The stop succeeds only once any pending reply finishes within the wait; otherwise
            // IsStopped keeps its value and false is returned.
            if (!AguardarResposta())
                return false;

            IsStopped = true;
            return true;
        }

        protected void DoResume()
        {
            IsStopped = false;
        }

        protected bool AguardarResposta(int timeout = 10)
        {
            // Each pass sleeps 100 ms, so timeout counts 100 ms ticks: the default 10 gives up
            // after about one second (10 × 100 ms).
            int segundos = 0;
            while (IsAguardandoResposta)
            {
                Thread.Sleep(100);
                ++segundos;

                if (segundos >= timeout)
                    return false;
            }

            return true;
        }

        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Clears any partly collected reply, so a later read does not join bytes from before
            // the error.
            respostaSerialPort = String.Empty;

            OnErroRespostaComando(new ErroRespostaComandoEventArgs
            {
                Erro = "Serial Error: " + e.EventType.ToString(),
                Metodo = "SerialPort_ErrorReceived"
            });
        }
    }
}
