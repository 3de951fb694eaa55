/*
 * Drives one Gertec micro-terminal over its TCP socket: each command is a 4-byte header (id and
 * payload size) followed by its payload, and every command then waits for the terminal's reply
 * through ReceiveGE. A session thread started by InitThread runs MainThread, which connects,
 * prints the first step (InicioPasso) and loops in CapturarTeclas, turning key presses into edits
 * of Palavra or into step changes through DoPasso and PrevPasso. When reading fails, the session
 * sets IsWaitingNewSocket so the server can hand this object a new socket from the same IP. An
 * exception in MainThread instead logs the error and removes the IP from
 * TerminalGertecServidor.IpDictionary.
 */
using Veltatec.Terminal.Gertec.Classes;
using Veltatec.Terminal.Gertec.Classes.Contract;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Contract;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor
{
    public class MicroTerminalVeltatec : MicroTerminal
    {
        public string Ip { get; set; }
        /// <summary>
        /// Digits and dots typed since the last step was handled; DoPasso and PrevPasso reset it to
        /// empty.
        /// </summary>
        public string Palavra { get; set; }
        public EmpresaVO Empresa { get; set; }
        public Socket Socket { get; set; }
        public Thread Thread { get; private set; }
        /// <summary>
        /// Step currently shown; it becomes null when a step's NextPasso returns null, and later
        /// DoPasso calls then do nothing.
        /// </summary>
        public Passo PassoAtual { get; set; }
        /// <summary>
        /// Last exception caught by DoPasso, kept after the session has fallen back to the first
        /// step.
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// Set when a read fails or the key loop ends; TerminalGertecServidor.AcceptCallback checks
        /// it to decide whether a new connection from the same IP may take over this object.
        /// </summary>
        public bool IsWaitingNewSocket { get; set; }

        /// <summary>
        /// Palavra as it was at the start of the latest DoPasso, before the step cleared it.
        /// </summary>
        public string UltimaPalavra { get; private set; }
        public Action<MicroTerminalVeltatec> DisconnectHandler;
        public MicroTerminalVeltatec(EmpresaVO empresa)
        {
            Empresa = empresa;
        }
        /// <summary>
        /// Sends the whole array through Socket.Send and returns the count; socket errors reach the
        /// caller.
        /// </summary>
        public int SendBytes(byte[] bytes)
        {
            try
            {
                return Socket.Send(bytes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public int ReceiveBytes(byte[] bytes)
        {
            try
            {
                return Socket.Receive(bytes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loops because one Receive can return fewer bytes than asked. A return of 0 means the
        /// peer closed, so the loop stops and the short total lets callers see the gap. For
        /// example, a 2-byte buffer that arrives as 1 byte and then 1 byte brings total to 1 and
        /// then 2.
        /// </summary>
        private int ReceiveAllBytes(byte[] bytes)
        {
            int total = 0;
            while (total < bytes.Length)
            {
                int lidos = Socket.Receive(bytes, total, bytes.Length - total, SocketFlags.None);
                if (lidos <= 0)
                    break;
                total += lidos;
            }
            return total;
        }
        /// <summary>
        /// Writes the 4-byte header one byte at a time: the id, then the size, each as a first byte
        /// followed by a second byte; for ID 51 and size 41 the terminal receives 51, 0, 41, 0.
        /// </summary>
        public void SendHeader(int ID, int tamanho)
        {
            byte[] idBytes1 = new byte[] { (byte)(ID <= 255 ? ID : 255) };
            int res = SendBytes(idBytes1);
            byte[] idBytes2 = new byte[] { (byte)(ID <= 255 ? 0 : 65535 - ID) };
            res += SendBytes(idBytes2);
            byte[] dataSizeBytes1 = new byte[] { (byte)(tamanho <= 255 ? tamanho : 255) };
            res += SendBytes(dataSizeBytes1);
            byte[] dataSizeBytes2 = new byte[] { (byte)(tamanho <= 255 ? 0 : 65535 - tamanho) };
            res += SendBytes(dataSizeBytes2);
        }
        /// <summary>
        /// A null argument sends nothing.
        /// </summary>
        public void SendArg(byte[] arg)
        {
            if (arg != null)
            {
                int res = SendBytes(arg);
            }
        }
        /// <summary>
        /// Sends the 03 00 00 00 ready status, then reads the reply's 2-byte id and 2-byte size
        /// and, if the size is positive, that many payload bytes, decoded with Encoding.Default
        /// into Texto. Any failure returns null, whether it is a socket error or one of the checks
        /// below, which set IsWaitingNewSocket first; callers treat null as a lost terminal.
        /// </summary>
        public TerminalGertecDados ReceiveGE()
        {
            try
            {
                byte[] statusReadyBytes = new byte[4] { 03, 00, 00, 00 };
                int res1 = SendBytes(statusReadyBytes);
                TerminalGertecDados dados = new TerminalGertecDados();

                byte[] idBytes = new byte[2];
                int res = ReceiveAllBytes(idBytes);
                dados.Id = BitConverter.ToInt16(idBytes, 0);

                byte[] tamanhoBytes = new byte[2];
                res = ReceiveAllBytes(tamanhoBytes);
                dados.Tamanho = BitConverter.ToInt16(tamanhoBytes, 0);

                // ToInt16 is signed, so a second size byte of 128 or more gives a negative size,
                // which is rejected here.
                if (dados.Tamanho < 0)
                {
                    IsWaitingNewSocket = true;
                    throw new Exception("Tamanho de dados inválido recebido do terminal.");
                }

                // With size 0 the array is empty and Texto stays null, and CapturarTeclas skips
                // such replies.
                dados.Bytes = new byte[dados.Tamanho];
                if (dados.Tamanho > 0)
                {
                    res = ReceiveAllBytes(dados.Bytes);
                    if (res < dados.Tamanho)
                    {
                        IsWaitingNewSocket = true;
                        throw new Exception("Terminal não responde.");
                    }
                    dados.Texto = Encoding.Default.GetString(dados.Bytes);
                }
                // A closed connection lets ReceiveAllBytes read nothing, which leaves the id and
                // size buffers zeroed, so it ends up here as id 0 with size 0.
                if (dados.Id == 00 && dados.Tamanho == 00) //Terminal está desconectado
                {
                    IsWaitingNewSocket = true;
                    throw new Exception("Terminal não responde.");
                }
                return dados;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Moves to row 2, column 1 (SetYX takes y before x), so the next EscreverDisplay writes on
        /// the second line.
        /// </summary>
        internal void FeedLine()
        {
            SetYX(new byte[2] { 02, 01 });
        }
        /// <summary>
        /// The payload adds up to the 49 bytes the header announces: the 10-character prompt, 31
        /// zero bytes padding it to 41, the four byteEditar bytes and the four byteDigitado bytes
        /// (10 + 31 + 4 + 4 = 49).
        /// </summary>
        public TerminalGertecDados ModoEdicao(string entradaUsuario)
        {
            #region abrir modo edicao
            string texto = "Seu Nome: ";
            int tamanhoTexto = texto.Length;
            byte[] bytes;
            byte[] byteEditar = new byte[4] { 01, 00, 00, 00 };
            // Convert.ToByte throws unless entradaUsuario is a whole number from 0 to 255.
            byte[] byteDigitado = new byte[4] { Convert.ToByte(entradaUsuario), 00, 00, 00 };

            bytes = new byte[41 - tamanhoTexto];

            SendHeader(47, 49);
            //Texto a ser exibido
            byte[] PALAVRA = Encoding.Default.GetBytes(texto);
            SendArg(PALAVRA);
            SendArg(bytes);
            SendArg(byteEditar);
            SendArg(byteDigitado);

            return ReceiveGE();
            #endregion
        }
        /// <summary>
        /// Null writes nothing and returns null. Otherwise the text passes through
        /// StringUtils.StrMax with 35 and is padded with zero bytes up to the 41 the header
        /// announces; for "12" that is 2 text bytes and 39 zeros.
        /// </summary>
        public TerminalGertecDados EscreverDisplay(string entradaUsuario)
        {
            if (entradaUsuario == null)
                return null;
            #region preenche o display com a palavra e depois bytes zerados até ter o tamanho máximo disponivel (40 caracteres e o 41o o end-of-line)

            entradaUsuario = StringUtils.StrMax(entradaUsuario, 35);
            int tamanhoTexto = entradaUsuario.Length;
            byte[] bytes = new byte[41 - tamanhoTexto];

            SendHeader(51, 41);
            //Texto a ser exibido
            byte[] PALAVRA = Encoding.UTF8.GetBytes(entradaUsuario);
            SendArg(PALAVRA);
            SendArg(bytes);
            return ReceiveGE();
            #endregion
        }
        /// <summary>
        /// Convenience overload; y goes first in the byte pair.
        /// </summary>
        public TerminalGertecDados SetYX(byte y, byte x)
        {
            return SetYX(new byte[] { y, x });
        }
        /// <summary>
        /// Sends the two position bytes as a 2-byte payload and returns the terminal's reply, or
        /// null if the terminal was lost.
        /// </summary>
        public TerminalGertecDados SetYX(byte[] posicoes)
        {
            SendHeader(41, 2);
            SendArg(posicoes);
            return ReceiveGE();
        }
        /// <summary>
        /// Header-only command with no payload; its reply is still read here, so the next ReceiveGE
        /// gets the next message.
        /// </summary>
        public TerminalGertecDados LimparDisplay()
        {
            SendHeader(0x27, 0);
            return ReceiveGE();
        }
        #region terminal functions
        /// <summary>
        /// Header-only command whose reply carries the terminal's id, which InitConnect uses.
        /// </summary>
        public TerminalGertecDados ConectarTerminal()
        {
            SendHeader(3, 0);
            return ReceiveGE();
        }
        #endregion
        #region ciclo de vida da conexao (thread)
        /// <summary>
        /// Reads one reply per key press until ReceiveGE returns null, and only the first character
        /// of Texto decides what happens. Enter (\n or \r) runs DoPasso, ESC (27) goes back with
        /// PrevPasso, backspace (8) drops the last character of Palavra, and numeric text or "." is
        /// appended; edits are echoed with EscreverDisplay. An error from a single key is swallowed
        /// so the loop keeps reading.
        /// </summary>
        public string CapturarTeclas() //função de gerenciamento de fluxo dentro da thread
        {
            TerminalGertecDados dados = this.ReceiveGE();
            while (dados != null)
            {
                try
                {
                    if(dados.Texto != null)
                    {
                        char caracter = dados.Texto[0];
                        if (caracter == '\n' || caracter == '\r')
                        {
                            //ACAO DA ENTER AQUI
                            DoPasso();
                        }
                            #region digitos numéricos e backspace e ESC
                        else if (caracter == (Char)27)
                        {
                            PrevPasso();
                        }
                        else if (caracter == (Char)8)
                        {
                            #region Backspace
                            if (!string.IsNullOrEmpty(Palavra))
                            {
                                Palavra = Palavra.Substring(0, Palavra.Length - 1);
                                // Echoes the received backspace character itself to the display.
                                EscreverDisplay(dados.Texto);
                            }
                            #endregion
                        }
                        else if (StringUtils.HasOnlyNumericChars(dados.Texto) || dados.Texto == ".")
                        {
                            #region Número
                            // Typing 1, 2 and "." in turn leaves Palavra as "12.".
                            Palavra += dados.Texto;
                            EscreverDisplay(dados.Texto);
                            #endregion
                        }
                        #endregion
                    }
                }
                catch
                {
                    //Usuário desconectou o terminal, não há o que fazer aqui
                }
                dados = this.ReceiveGE();
            }
            // The entry stays in IpDictionary, so a reconnect from this IP reuses this object.
            IsWaitingNewSocket = true;
            return Palavra;
        }
        /// <summary>
        /// Stores the reply's id in the base Id, which DoPasso and PrevPasso pass to PrintTerminal.
        /// If the terminal gives no reply, ReceiveGE yields null and reading its Id throws, which
        /// MainThread handles.
        /// </summary>
        public TerminalGertecDados InitConnect()
        {
            TerminalGertecDados dados = ConectarTerminal();
            this.Id = dados.Id;
            return dados;
        }
        /// <summary>
        /// Body of the session thread, and the order matters: the terminal is connected and its Id
        /// known before the optional action runs, the display is cleared and Palavra reset before
        /// DoPasso prints the first step, and only then are keys read. Any exception ends the
        /// session, including one rethrown by that first DoPasso: the message is saved with
        /// SaveErrorLog and the IP is removed, so the next connection from it creates a new object.
        /// </summary>
        public void MainThread(Action action)
        {
            try
            {
                #region primeiro comando que precisa ser executado

                #region terminais normais
                TerminalGertecDados dados = this.InitConnect();
                #endregion

                #region logica do programa
                //Assim que se conecta ao terminal ele faz primeiro o 
                //processamento do que tem de ser feito em sequencia que na classe InicioPasso
                #endregion
                #endregion

                if (action != null)
                    action.Invoke();

                this.LimparDisplay();
                this.Palavra = "";
                this.PassoAtual = new InicioPasso(this);
                //primeiro passo
                this.DoPasso();

                #region lógica do sistema aqui!
                CapturarTeclas();
                #endregion
            }
            catch (Exception ex)
            {
                PelnoDex.Business.Operacoes.Servicos.VeltatecServiceBusiness.SaveErrorLog(PelnoDex.Domain.Enums.Servico.ServicoCodigoEnum.TerminalComandaGertec, ex.Message);

                #region remove o ip do dicionario quando o terminal é desconectado
                while (!TerminalGertecServidor.IpDictionary.TryRemove(this.Ip, out var value))
                    continue;
                #endregion
                return;
            }
        }
        /// <summary>
        /// Runs on Enter and once at session start, and acts only when PassoAtual is set and
        /// IsReady; IsReady is cleared during the work and restored afterwards. If the step accepts
        /// Palavra, the input is cleared and the step from NextPasso is printed, while a null next
        /// step leaves PassoAtual null. If the step rejects it, the input is cleared and the same
        /// step is printed again. On any error the session falls back to a fresh InicioPasso,
        /// prints it and rethrows; CapturarTeclas swallows that, MainThread does not.
        /// </summary>
        public void DoPasso() 
        {
            try
            {
                UltimaPalavra = Palavra;
                if (PassoAtual != null && PassoAtual.IsReady)
                {
                    PassoAtual.IsReady = false;

                    if (this.PassoAtual.DoPasso(this.Palavra))
                    {
                        this.Palavra = "";
                        this.PassoAtual = PassoAtual.NextPasso(this.Palavra);
                        if (this.PassoAtual != null)
                            this.PassoAtual.PrintTerminal(base.Id);
                        else
                            return;
                    }
                    else
                    {
                        this.Palavra = "";
                        this.PassoAtual.PrintTerminal(base.Id);
                    }
                    PassoAtual.IsReady = true;
                }
            }
            catch (Exception ex)
            {
                Exception = ex;
                Palavra = "";
                PassoAtual = new InicioPasso(this);
                PassoAtual.PrintTerminal(base.Id);
                PassoAtual.IsReady = true;
                throw;
            }
        }
        /// <summary>
        /// Replaces the current step with the one its PrevPasso returns, discards the typed input
        /// and prints that step, marking it ready so the next Enter is handled.
        /// </summary>
        public void PrevPasso()
        {
            try
            {
                this.PassoAtual = this.PassoAtual.PrevPasso(this.Palavra);
                this.Palavra = "";
                this.PassoAtual.PrintTerminal(base.Id);
                this.PassoAtual.IsReady = true;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Hides the base InitThread. It polls once a second until the previous session thread has
        /// finished, so only one session thread runs per terminal. The caller, AcceptCallback, is
        /// blocked meanwhile, but IsWaitingNewSocket is set only as the old loop exits, so the wait
        /// is short.
        /// </summary>
        public new void InitThread(Action action = null)
        {
            #region garantir que as thread/singleton já foram mortas
            while (Thread != null && Thread.IsAlive)
            {
                System.Threading.Thread.Sleep(1000);
            }
            Thread = null;
            #endregion

            // A new Thread is a foreground thread by default, so a running session keeps the
            // process alive.
            Thread = new System.Threading.Thread(
               () =>
               {
                   MainThread(action);
               });
            // The name carries the IP, so each terminal's thread can be told apart.
            Thread.Name = "TerminalComanda[" + Ip + "]";
            Thread.Start();
        }
    }
}
