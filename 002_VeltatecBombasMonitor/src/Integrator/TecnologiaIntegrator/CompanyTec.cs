/*
 * Drives a fuel-pump automation controller over either a serial port or a TCP socket, exchanging
 * ASCII frames wrapped in parentheses that usually end with a two-hex-digit checksum. The
 * constructor picks the transport from Preferences, AbrirConexao opens it, and the public
 * operations then read fuel deliveries, change prices, and read, write or erase card identifiers
 * on the device. Delivery reads decode fixed-offset fields and verify the checksum. They then ask
 * the application integrator whether the delivery is already stored, save it otherwise, and raise
 * the init and final events around each record. Card and price operations bracket their exchange
 * with DoStop and DoResume, and the DoResume call sits in a finally block so it also runs on early
 * returns. Failures and plain log lines both go out through OnErroRespostaComando.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Enums;
using Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator;
using Veltatec.Bombas.Monitor.Utils;
using FormaterUtils = Veltatec.Bombas.Monitor.Utils.FormaterUtils;

namespace Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator
{
    /// <summary>
    /// Command framing, checksum calculation and serial-frame reassembly are private to this class.
    /// EnviarComando, AguardarResposta, DoStop, DoResume and the serial port and socket objects are
    /// used unqualified and are not declared here, so they come from the base class.
    /// </summary>
    public class CompanyTec : Tecnologia
    {
        #region Construtor

        //==========================================================================

        public CompanyTec(Form owner)
        {
            // When both a serial port and a TCP host are configured, the serial port wins. The
            // XmlException for a missing setting leaves unwrapped, so a caller can catch it on its
            // own. Any other failure, for example from AplicacaoFactory, is rewrapped into a plain
            // Exception that keeps only the original message.
            try
            {
                this.owner = owner;
                // This integrator is the one both delivery reads use for the duplicate check and
                // for saving.
                this.aplicacao = AplicacaoFactory.CreateIntegrator(Preferences.Aplicacao);

                if (!String.IsNullOrEmpty(Preferences.PortaSerial))
                {
                    this.tipoConexao = TipoConexaoEnum.PortaSerial;
                }
                else if (!String.IsNullOrEmpty(Preferences.SocketTCP))
                {
                    this.tipoConexao = TipoConexaoEnum.SocketTCP;
                }
                else
                {
                    throw new XmlException("É necessário informar a porta serial ou o host do socket TCP.");
                }
            }
            catch (XmlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Falha ao criar classe integradora com o Sistema Gestor:\n{0}", ex.Message));
            }
        }

        #endregion Construtor

        #region Métodos

        //==========================================================================

        public override void LerAbastecimento()
        {
            try
            {
                // If the base class reports no readiness within the given 10, the method returns
                // silently, with no event raised.
                if (!AguardarResposta(10)) return;

                string respostaComando = string.Empty;
                // The FID setting selects both the command sent and the longer response layout
                // decoded below. Both commands are framed without a checksum.
                bool fidEnabled = Preferences.CompanytecUsaIdentFid;
                
                if (fidEnabled)
                {
                    respostaComando = EnviarComando(MontarComando("&A67"), true);
                }
                else
                {
                    respostaComando = EnviarComando(MontarComando("&A"), true);
                }

                // "(0)" means no delivery is pending. The method returns before any event is
                // raised.
                if (respostaComando == "(0)") return;   //Sem leitura de abastecimento

                var tamResposta = respostaComando.Length;
                // Lengths include the parentheses: 52 is the plain 50-character layout and 75 is
                // the 73-character FID layout. Any other reply is thrown with its raw text as the
                // message and ends up reported by the last catch.
                if (tamResposta != 52 && tamResposta != 75)
                    throw new Exception(respostaComando);

                // The init event fires once the length is accepted, so a checksum rejection below
                // leaves an init with no matching final event.
                OnRespostaAbastecimentoInit(EventArgs.Empty);

                respostaComando = RemoverLimitador(respostaComando);
                // The checksum covers the stripped frame minus its last two characters. It is
                // computed before the FID leading character is dropped, so that character is part
                // of the sum.
                string calcChecksum = CalcularChecksum(respostaComando.Substring(0, respostaComando.Length - 2));

                if (fidEnabled)
                    respostaComando = respostaComando.Substring(1); //Retira o primeiro caractere

                string identificacaoId = string.Empty;
                // The default of "00" lets the plain layout pass the FID part of the validity test
                // below.
                string fidStatus = "00";
                // Field offsets, also used by the range read: 0..5 money total, 6..11 volume,
                // 12..15 unit price, 16..17 hex status, 22..23 nozzle, 24..25 day, 26..27 hour,
                // 28..29 minute, 30..31 month, 32..35 record number, 36..45 a ten-digit value
                // stored as Encerrante, and 46..47 a field that must read "00".
                string totalDinheiroBombaStr = respostaComando.Substring(0, 6);
                string totalVolumeBombaStr = respostaComando.Substring(6, 6);
                string vendasStr = respostaComando.Substring(12, 4);
                string bico = respostaComando.Substring(22, 2);
                string mes = respostaComando.Substring(30, 2);
                string dia = respostaComando.Substring(24, 2);
                string hora = respostaComando.Substring(26, 2);
                string minuto = respostaComando.Substring(28, 2);
                string abastecimento = respostaComando.Substring(32, 4);
                string dinheiroStr = respostaComando.Substring(36, 10);
                string reserva = respostaComando.Substring(46, 2);
                string valorStatus = respostaComando.Substring(16, 2);

                if (fidEnabled)
                {
                    identificacaoId = respostaComando.Substring(48, 16);
                    fidStatus = respostaComando.Substring(68, 2);
                }

                string checksum = respostaComando.Substring(respostaComando.Length - 2);
                // A reply is rejected when the checksum differs, the reserved field is not "00" or
                // the FID status is not "00". Rejection returns before "&I" is sent.
                if (!(checksum.Equals(calcChecksum) && reserva.Equals("00")) || !fidStatus.Equals("00"))
                {
                    OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = "Checksum inválido para resposta (" + respostaComando + ")", Metodo = "LerAbastecimento" });
                    return;
                }


                // The status byte packs three two-bit decimal counts. For "1A" (26): money gets
                // 26&3=2, volume gets (26&12)>>2=2, and unit price gets (26&48)>>4=1.
                uint valorStatusU = uint.Parse(valorStatus, NumberStyles.HexNumber);
                int casaDecimalTotalDinheiro = (int)(valorStatusU & 0x3);
                int casaDecimalTotalVolume = (int)((valorStatusU & 0xC) >> 2);
                int casaDecimalPrecoUnitario = (int)((valorStatusU & 0x30) >> 4);

                totalDinheiroBombaStr = FormaterUtils.ToDecimalString(totalDinheiroBombaStr, casaDecimalTotalDinheiro);
                totalVolumeBombaStr = FormaterUtils.ToDecimalString(totalVolumeBombaStr, casaDecimalTotalVolume);
                vendasStr = FormaterUtils.ToDecimalString(vendasStr, casaDecimalPrecoUnitario);
                // The Encerrante value always uses two decimals, whatever the status byte says.
                dinheiroStr = FormaterUtils.ToDecimalString(dinheiroStr, 2);

                var totalPagar = totalDinheiroBombaStr.ToDecimal(CultureInfo.InvariantCulture);

                var precoUnitario = vendasStr.ToDecimal(CultureInfo.InvariantCulture);

                var volume = totalVolumeBombaStr.ToDecimal(CultureInfo.InvariantCulture);

                // With CompanytecCalculaVolume set, volume is derived from money over price
                // instead of taken from the frame; for example 50.00/5.00 gives 10.000. The price
                // > 0 test avoids a division by zero.
                if (Preferences.CompanytecCalculaVolume && precoUnitario > 0)
                {
                    volume = (totalPagar / precoUnitario).RoundD(3);
                }

                // The year comes from the local clock, the other parts from the frame, and seconds
                // are 0. An out-of-range month or day makes DateTime throw, which the last catch
                // reports, so nothing is saved and no "&I" is sent.
                var dia2k = new DateTime(DateTime.Now.Year, mes.ToInteger(), dia.ToInteger(), hora.ToInteger(), minuto.ToInteger(), 0);
                var encerrante = dinheiroStr.ToDecimal(CultureInfo.InvariantCulture);

                var e = new LeituraAbastecimentoEventArgs
                {
                    Bico = bico,
                    TotalPagar = totalPagar,
                    Volume = volume,
                    PrecoUnitario = precoUnitario,
                    Encerrante = encerrante,
                    DataHora = dia2k,
                    IdentificacaoId = identificacaoId,
                    NumeroAbastecimento = abastecimento
                };

                var m = "";
                // The duplicate check uses the record number read from the frame. A known delivery
                // is only warned about, then still falls through to "&I" and the final event, so
                // the controller moves past it.
                if (ChecarSeAbastecimentoExiste(abastecimento, bico, volume, encerrante, dia2k, out m))
                {
                    //Não faz nada
                }
                else
                {
                    // A false return becomes OperationCanceledException and is reported, then the
                    // method returns without "&I". An InvalidOperationException is rewrapped and
                    // thrown; the outer handler reports it and rethrows it to the caller. Any
                    // other failure is reported, then the method returns.
                    try
                    {
                        if (!aplicacao.SalvarAbastecimento(e))
                            throw new OperationCanceledException("ID nulo.");
                    }
                    catch (OperationCanceledException ocex)
                    {
                        var m2 = string.Format("Falha ao gravar abastecimento no banco de dados:\n{0}", ocex.Message);
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m2, Exception = ocex, Metodo = "LerAbastecimento" });
                        return;
                    }
                    catch (InvalidOperationException ioe)
                    {
                        var m2 = string.Format("Falha ao gravar abastecimento no banco de dados:\n{0}", ioe.Message);
                        throw new InvalidOperationException(m2);
                    }
                    catch (Exception ex)
                    {
                        var m2 = string.Format("Falha ao gravar abastecimento no banco de dados:\n{0}", ex.Message);
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m2, Exception = ex, Metodo = "LerAbastecimento" });
                        return;
                    }
                }

                try
                {
                    // "&I" goes out unframed by a checksum and with false as the second argument.
                    // A failure becomes a plain Exception, which the last catch reports, so the
                    // final event is skipped.
                    EnviarComando(MontarComando("&I"), false);
                }
                catch (Exception ex)
                {
                    var m1 = string.Format("Falha ao incrementar próximo abastecimento:\n{0}", ex.Message);
                    throw new Exception(m1);
                }

                // The final event fires only after the delivery was saved or found to exist and
                // "&I" went through.
                OnRespostaAbastecimentoFinaly(e);
            }
            catch (InvalidOperationException ioex)
            {
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = ioex.Message, Exception = ioex, Metodo = "LerAbastecimento" });
                throw;
            }
            catch (TimeoutException tex)
            {
                // A timeout is only reported, and the method returns normally.
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = tex.Message, Exception = tex, Metodo = "LerAbastecimento" });
            }
            catch (SocketException sex)
            {
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = sex.Message, Exception = sex, Metodo = "LerAbastecimento" });
                // NotConnected is turned into an InvalidOperationException. It is thrown from
                // inside a catch block, so the sibling handler above does not catch it and it
                // reaches the caller. Other socket errors are only reported.
                if (sex.SocketErrorCode == SocketError.NotConnected)
                {
                    throw new InvalidOperationException(sex.Message);
                }
            }
            catch (Exception ex)
            {
                // Every other failure, including bad lengths, parse errors and a failed "&I", is
                // reported and swallowed.
                var m2 = string.Format("Falha ao enviar comando:\n{0}", ex.Message);
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m2, Exception = ex, Metodo = "LerAbastecimento" });
            }
        }

        //==========================================================================

        public override bool LerAbastecimento(string numeroRegistroInicial, string numeroRegistroFinal, out string mensagem)
        {
            mensagem = null;

            try
            {
                int numeroRegistroIniInt;
                // Both bounds must parse as integers; a bad bound is reported and returns false
                // before anything is sent.
                if (!int.TryParse(numeroRegistroInicial, out numeroRegistroIniInt))
                {
                    mensagem = "Número de registro '" + numeroRegistroInicial + "' inválido.";
                    OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = mensagem, Metodo = "LerAbastecimento" });
                    return false;
                }

                int numeroRegistroFinInt;
                if (!int.TryParse(numeroRegistroFinal, out numeroRegistroFinInt))
                {
                    mensagem = "Número de registro '" + numeroRegistroFinal + "' inválido.";
                    OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = mensagem, Metodo = "LerAbastecimento" });
                    return false;
                }

                var x = (numeroRegistroFinInt - numeroRegistroIniInt);
                // Only a reversed range is refused. Equal bounds read exactly one record.
                if (x < 0)
                {
                    mensagem = "Intervalo '" + numeroRegistroInicial + " -> " + numeroRegistroFinal + "' inválido.";
                    OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = mensagem, Metodo = "LerAbastecimento" });
                    return false;
                }

                // The range is inclusive. For example "5" to "7" requests 0005, 0006 and 0007.
                for (int i = numeroRegistroIniInt; i <= numeroRegistroFinInt; i++)
                {
                    var numeroAbastecimento = i.PadLeftZero(4);

                    // This check depends only on the start bound text, so a start longer than four
                    // characters, such as "00012", fails on the first pass before any command is
                    // sent.
                    if (numeroRegistroInicial.Length > 4)
                    {
                        mensagem = "Número de registro '" + numeroRegistroInicial + "' inválido.";
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = mensagem, Metodo = "LerAbastecimento" });
                        return false;
                    }

                    // A readiness failure aborts the whole range with false. Records already saved
                    // in earlier passes stay saved.
                    if (!AguardarResposta(10))
                    {
                        mensagem = "Falha na comunicação com a automação " + this.ToString() + ".";
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = mensagem, Metodo = "LerAbastecimento" });
                        return false;
                    }

                    // Unlike the polling read, this command carries a checksum. For record 7 the
                    // ASCII sum of "&LR0007" is 395 (0x18B), so the frame is "(&LR00078B)".
                    string respostaComando = EnviarComando(MontarComando("&LR" + numeroAbastecimento.PadLeftZero(4), true), true);
                    if (respostaComando == "(0)")
                    {
                        // A missing record is reported and skipped, and the loop goes on to the
                        // next number.
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = "Registro '" + numeroAbastecimento + "' não encontrado.", Metodo = "LerAbastecimento" });
                        continue;
                    }

                    var tamResposta = respostaComando.Length;
                    // A length of 52 (50 stripped) or 82 (80 stripped) is accepted, and 82 marks
                    // the layout that carries a 16-character ID at 48..63. Any other reply is
                    // thrown, and the outer catch rethrows it, which ends the range.
                    if (tamResposta != 52 && tamResposta != 82)
                        throw new Exception(respostaComando);

                    var isCompanytecNovo = tamResposta == 82;

                    OnRespostaAbastecimentoInit(EventArgs.Empty);

                    respostaComando = RemoverLimitador(respostaComando);
                    string calcChecksum = CalcularChecksum(respostaComando.Substring(0, respostaComando.Length - 2));

                    string identificacaoId = string.Empty;
                    string totalDinheiroBombaStr = respostaComando.Substring(0, 6);
                    string totalVolumeBombaStr = respostaComando.Substring(6, 6);
                    string vendasStr = respostaComando.Substring(12, 4);
                    string bico = respostaComando.Substring(22, 2);
                    string mes = respostaComando.Substring(30, 2);
                    string dia = respostaComando.Substring(24, 2);
                    string hora = respostaComando.Substring(26, 2);
                    string minuto = respostaComando.Substring(28, 2);
                    string abastecimento = respostaComando.Substring(32, 4);
                    string dinheiroStr = respostaComando.Substring(36, 10);
                    string valorStatus = respostaComando.Substring(16, 2);

                    if (isCompanytecNovo)
                    {
                        identificacaoId = respostaComando.Substring(48, 16);
                    }

                    string checksum = respostaComando.Substring(respostaComando.Length - 2);
                    // Only the checksum is verified here; the reserved field is not examined. A
                    // mismatch skips the record.
                    if (!checksum.Equals(calcChecksum))
                    {
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = "Checksum inválido para resposta (" + respostaComando + ")", Metodo = "LerAbastecimento" });
                        continue;
                    }

                    uint valorStatusU = uint.Parse(valorStatus, NumberStyles.HexNumber);
                    int casaDecimalTotalDinheiro = (int)(valorStatusU & 0x3);
                    int casaDecimalTotalVolume = (int)((valorStatusU & 0xC) >> 2);
                    int casaDecimalPrecoUnitario = (int)((valorStatusU & 0x30) >> 4);

                    totalDinheiroBombaStr = FormaterUtils.ToDecimalString(totalDinheiroBombaStr, casaDecimalTotalDinheiro);
                    totalVolumeBombaStr = FormaterUtils.ToDecimalString(totalVolumeBombaStr, casaDecimalTotalVolume);
                    vendasStr = FormaterUtils.ToDecimalString(vendasStr, casaDecimalPrecoUnitario);
                    dinheiroStr = FormaterUtils.ToDecimalString(dinheiroStr, 2);

                    var totalPagar = totalDinheiroBombaStr.ToDecimal(CultureInfo.InvariantCulture);

                    var precoUnitario = vendasStr.ToDecimal(CultureInfo.InvariantCulture);

                    var volume = totalVolumeBombaStr.ToDecimal(CultureInfo.InvariantCulture);
                    if (Preferences.CompanytecCalculaVolume && precoUnitario > 0)
                    {
                        volume = (totalPagar / precoUnitario).RoundD(3);
                    }

                    var dia2k = new DateTime(DateTime.Now.Year, mes.ToInteger(), dia.ToInteger(), hora.ToInteger(), minuto.ToInteger(), 0);
                    var encerrante = dinheiroStr.ToDecimal(CultureInfo.InvariantCulture);

                    // Each decoded record is logged with its nozzle and raw frame through the
                    // error event.
                    OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = "Bico: " + bico + " (" + respostaComando + ")", Metodo = "LerAbastecimento" });

                    string mensagemErro;
                    // The duplicate check uses the requested, zero-padded number, while the saved
                    // event uses the number read from the frame at 32..35.
                    var jaExiste = ChecarSeAbastecimentoExiste(numeroAbastecimento, bico, volume, encerrante, dia2k, out mensagemErro);
                    if (!jaExiste)
                    {
                        var leituraEventArgs = new LeituraAbastecimentoEventArgs
                        {
                            Bico = bico,
                            NumeroAbastecimento = abastecimento,
                            TotalPagar = totalPagar,
                            Volume = volume,
                            PrecoUnitario = precoUnitario,
                            Encerrante = encerrante,
                            DataHora = dia2k,
                            IdentificacaoId = identificacaoId
                        };

                        // Any save failure, including a false return, becomes an
                        // InvalidOperationException, which the outer handler reports and rethrows,
                        // stopping the range. This path never sends "&I".
                        try
                        {
                            if (!aplicacao.SalvarAbastecimento(leituraEventArgs))
                                throw new OperationCanceledException("ID nulo.");
                        }
                        catch (Exception ex)
                        {
                            var m = string.Format("Falha ao gravar abastecimento no banco de dados:\n {0}", ex.Message);
                            throw new InvalidOperationException(m);
                        }

                        OnRespostaAbastecimentoFinaly(leituraEventArgs);
                    }
                }

                // True is returned after the loop even when some records were missing, failed the
                // checksum or were duplicates.
                return true;
            }
            catch (InvalidOperationException ioex)
            {
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = ioex.Message, Exception = ioex, Metodo = "LerAbastecimento" });
                throw;
            }
            catch (Exception ex)
            {
                var m2 = string.Format("Falha ao enviar comando:\n{0}", ex.Message);
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m2, Exception = ex, Metodo = "LerAbastecimento" });
                throw;
            }
        }

        //==========================================================================

        private bool ChecarSeAbastecimentoExiste(string numeroRegistro, string bico, decimal volumeTotal, decimal encerrante, DateTime dataHora, out string mensagem)
        {
            mensagem = string.Empty;
            bool abastecimentoExiste = false;
            try
            {
                // Any failure of the lookup becomes an InvalidOperationException. Both delivery
                // reads treat that as fatal and rethrow it.
                abastecimentoExiste = aplicacao.ChecarSeAbastecimentoExiste(numeroRegistro, bico, volumeTotal, encerrante, dataHora);
            }
            catch (Exception ex)
            {
                var m = string.Format("Falha ao checar se abastecimento existe no banco de dados:\n{0}", ex.Message);
                throw new InvalidOperationException(m);
            }

            if (abastecimentoExiste)
            {
                // A match is reported as a warning naming the nozzle, volume, Encerrante and time.
                // The caller decides to skip the save.
                mensagem = "Já contém um abastecimento com esse registro no Sistema Gestor (" + bico + "-" + volumeTotal.FormatNumber(2) + "-" + encerrante.FormatNumber(2) + "-" + dataHora.FormatDateTime() + ").";
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = mensagem, Metodo = "ChecarSeAbastecimentoExiste" });
            }

            return abastecimentoExiste;
        }

        //==========================================================================

        public override bool AlterarPreco(string bico, decimal preco, out string mensagem)
        {
            mensagem = null;
            bool retorno = false;
            try
            {
                // When DoStop fails, the method returns false with a message, and the finally
                // block still calls DoResume.
                if (!DoStop())
                {
                    mensagem = "Falha na comunicação com a automação " + this.ToString() + ".";
                    return false;
                }

                // The command is "&U", then the nozzle, then "00", then the price from
                // ToStringDecimal(2), padded on the left with spaces to at least four characters
                // (PadLeft never truncates), then a checksum.
                string comandoPreco = MontarComando("&U" + bico + "00" + preco.ToStringDecimal(2).PadLeft(4), true);
                string respostaComando = EnviarComando(comandoPreco, true);

                // Success requires the device to echo "(U" plus the nozzle plus ")". The three
                // known error replies map to messages, and anything else names the command sent.
                // Every outcome other than the echo returns false.
                if (respostaComando == "(U" + bico + ")")
                {
                    retorno = true;
                }
                else if (respostaComando == "(U?t)")
                {
                    mensagem = "Sem comunicação com a bomba.";
                }
                else if (respostaComando == "(U?b)")
                {
                    mensagem = "Código de bico inválido.";
                }
                else if (respostaComando == "(U?r)")
                {
                    mensagem = "Erro de resposta da bomba.";
                }
                else
                {
                    mensagem = "Comando " + comandoPreco + " inválido.";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and rethrown, after DoResume runs.
                var m = string.Format("Erro ao enviar comando:\n{0}", ex.Message);
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m, Exception = ex, Metodo = "AlterarPreco" });
                throw;
            }
            finally
            {
                DoResume();
            }

            return retorno;
        }

        //==========================================================================

        public override bool LerIdentificador(out string cartaoId, out string mensagem)
        {
            cartaoId = null;
            mensagem = null;

            try
            {
                if (!DoStop())
                {
                    mensagem = "Falha na comunicação com a automação " + this.ToString() + ".";
                    return false;
                }

                // This query is framed without a checksum.
                string comando = MontarComando("?A80");

                string respostaComando = EnviarComando(comando, true);

                // "(0)" means no card read is waiting; the method returns false with a message.
                if (respostaComando == "(0)")
                {
                    mensagem = "Não contém Leitura de Identificador na automação " + this.ToString() + ".";
                    return false;
                }

                // A 37-character reply (35 stripped) is decoded: the character 'A', a 16-character
                // card ID at 1..16 and the nozzle at 17..18. The message joins the two-digit
                // groups at 19 and 25 with '/' and the groups at 21 and 23 with ':'.
                if (respostaComando.Length == 37)
                {
                    respostaComando = RemoverLimitador(respostaComando);

                    if (respostaComando.Substring(0, 1) == "A")
                    {
                        cartaoId = respostaComando.Substring(1, 16);
                        string bico = respostaComando.Substring(17, 2);
                        string mes = respostaComando.Substring(19, 2) + "/" + respostaComando.Substring(25, 2);
                        string dia = respostaComando.Substring(21, 2) + ":" + respostaComando.Substring(23, 2);

                        mensagem = "Cartão ID: " + cartaoId + "\nBico: " + bico + "\n" + mes + " " + dia;

                        OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = "ID: " + cartaoId, Metodo = "LerIdentificador" });

                        try
                        {
                            // "?I88" is sent with false as the second argument. If it fails, that
                            // is only logged and the card ID is still returned as success.
                            EnviarComando(MontarComando("?I88"), false);
                        }
                        catch (Exception ex)
                        {
                            var m = string.Format("Falha ao incrementar próximo identificador:\n{0}", ex.Message);
                            OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m, Metodo = "LerIdentificador" });
                        }

                        return true;
                    }
                    else
                        throw new Exception(respostaComando);
                }
                else
                {
                    // Replies of any other length return false, with a message naming the command.
                    mensagem = "Comando " + comando + " inválido.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                var m = string.Format("Erro ao enviar comando:\n{0}", ex.Message);
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m, Exception = ex, Metodo = "LerIdentificador" });
                throw;
            }
            finally
            {
                DoResume();
            }
        }

        //==========================================================================

        public override bool GravarIdentificador(string cartaoId, string registroId, out string registroIdOut, out string mensagem)
        {
            registroIdOut = null;
            mensagem = null;

            try
            {
                if (!DoStop())
                {
                    mensagem = "Falha na comunicação com a automação " + this.ToString() + ".";
                    return false;
                }

                // When a slot is given, it is read first. If it already holds this card and echoes
                // the same slot text, true is returned without writing. The slot must therefore
                // match the device's six-character form, for example "000012" rather than "12".
                if (!String.IsNullOrEmpty(registroId))
                {
                    string comandoLeitura, respostaComando, cartaoIdLeitura, registroIdLeitura;
                    if (!EnviarComandoLeituraIdentificadores(registroId, out registroIdLeitura, out cartaoIdLeitura, out comandoLeitura, out respostaComando))
                    {
                        // An empty reply gives the no-communication message. A reply without "LF"
                        // gives the invalid-command message.
                        mensagem = String.IsNullOrEmpty(respostaComando) ? "Sem comunicação com o integrador." : "Comando " + comandoLeitura + " inválido.";
                        return false;
                    }

                    // The reader returns the reply without parentheses, so they are added back to
                    // compare against the 52-character framed length. A valid slot holding another
                    // card falls through to the write below, and the write does not name that
                    // slot.
                    if (!String.IsNullOrEmpty(respostaComando) && ("(" + respostaComando + ")").Length == 52)
                    {
                        if (cartaoId == cartaoIdLeitura && registroId == registroIdLeitura)
                        {
                            registroIdOut = registroIdLeitura;
                            return true;
                        }
                    }
                    else
                        throw new Exception("Resposta '" + respostaComando + "' inválida.");
                }

                // The write command is "?F27G", the card ID, a fixed 16-character suffix and a
                // checksum. The device picks the slot and echoes it.
                string comando = MontarComando("?F27G" + cartaoId + "FFFFffffFFFFffff", true);

                string resposta = EnviarComando(comando, true);

                // A 52-character reply starting "FG" returns true with the slot from chars 2..7. A
                // 52-character reply with another prefix is thrown. Any other length returns
                // false.
                if (resposta.Length == 52)
                {
                    resposta = RemoverLimitador(resposta);

                    if (resposta.Substring(0, 1) == "F" && resposta.Substring(1, 1) == "G")
                    {
                        registroIdOut = resposta.Substring(2, 6);
                        return true;
                    }
                    else
                        throw new Exception(resposta);
                }
                else
                {
                    mensagem = "Comando " + comando + " inválido.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                var m = string.Format("Erro ao enviar comando:\n{0}", ex.Message);
                // Exceptions are reported and rethrown, after DoResume runs.
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m, Exception = ex, Metodo = "GravarIdentificador" });
                throw;
            }
            finally
            {
                DoResume();
            }
        }

        //==========================================================================

        public override bool ApagarIdentificador(string cartaoId, string registroId, out string mensagem)
        {
            mensagem = null;

            try
            {
                if (!DoStop())
                {
                    mensagem = "Falha na comunicação com a automação " + this.ToString() + ".";
                    return false;
                }

                // The read results start empty because both branches feed the comparisons after
                // them.
                string comandoLeitura, respostaComando, cartaoIdLeitura = String.Empty, registroIdLeitura = String.Empty;

                // Without a slot number, the slots are scanned from 0 until the card is found.
                if (String.IsNullOrEmpty(registroId))
                {
                    int iLoop = 0;
                    // iMax starts at 999999 only as a first bound. Each reply's chars 8..13
                    // replace it, so the scan stops at the count the device reports. For example,
                    // a first reply with "000150" limits the scan to slots 0..149.
                    int iMax = 999999;
                    while (iLoop < iMax)
                    {
                        if (!EnviarComandoLeituraIdentificadores(iLoop, out registroIdLeitura, out cartaoIdLeitura, out comandoLeitura, out respostaComando))
                        {
                            mensagem = String.IsNullOrEmpty(respostaComando) ? "Sem comunicação com o integrador." : "Comando " + comandoLeitura + " inválido.";
                            return false;
                        }

                        // The match test runs before the reply length is validated.
                        if (cartaoIdLeitura == cartaoId)
                        {
                            registroId = registroIdLeitura;
                            break;
                        }

                        if (!String.IsNullOrEmpty(respostaComando) && ("(" + respostaComando + ")").Length == 52)
                        {
                            var iMaxA = Convert.ToInt32(respostaComando.Substring(8, 6));
                            if (iMaxA != iMax)
                                iMax = Convert.ToInt32(iMaxA);
                        }
                        else
                            throw new Exception("Resposta '" + respostaComando + "' inválida.");

                        // If the loop ends without a match, cartaoIdLeitura still holds the last
                        // slot's card, so the check below reports the card as not found.
                        ++iLoop;
                    }
                }
                else
                {
                    // A given slot is read directly. It must be in the six-digit form the device
                    // echoes, or the slot comparison below fails.
                    if (!EnviarComandoLeituraIdentificadores(registroId, out registroIdLeitura, out cartaoIdLeitura, out comandoLeitura, out respostaComando))
                    {
                        mensagem = String.IsNullOrEmpty(respostaComando) ? "Sem comunicação com o integrador." : "Comando " + comandoLeitura + " inválido.";
                        return false;
                    }

                    if (String.IsNullOrEmpty(respostaComando) || ("(" + respostaComando + ")").Length != 52)
                        throw new Exception("Resposta '" + respostaComando + "' inválida.");
                }

                if (cartaoId != cartaoIdLeitura)
                {
                    mensagem = "Cartão ID '" + cartaoId + "' não encontrado na automação " + this.ToString() + ".";
                    return false;
                }

                if (registroId != registroIdLeitura)
                {
                    mensagem = "Falha ao localizar posição do registro do Cartão ID '" + cartaoId + "' na automação " + this.ToString() + ".";
                    return false;
                }

                // The delete command is "?FFFA", the card ID, "00", the slot padded to six digits,
                // "00000000" and a checksum.
                string comando = MontarComando("?FFFA" + cartaoId + "00" + registroId.PadLeftZero(6) + "00000000", true);

                string resposta = EnviarComando(comando, true);

                if (resposta.Length == 52)
                {
                    resposta = RemoverLimitador(resposta);

                    if (resposta.Substring(0, 1) == "F" && resposta.Substring(1, 1) == "A")
                    {
                        var re = resposta.Substring(2, 6);
                        // True only when the reply starts "FA" and echoes the same slot.
                        return re == registroId;
                    }
                    else
                        throw new Exception(resposta);
                }
                else
                {
                    mensagem = "Comando " + comando + " inválido.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                var m = string.Format("Erro ao enviar comando:\n{0}", ex.Message);
                // Unlike the other card operations, exceptions here are only reported and not
                // rethrown. The method then falls through to return false.
                OnErroRespostaComando(new ErroRespostaComandoEventArgs { Erro = m, Exception = ex, Metodo = "ApagarIdentificador" });
            }
            finally
            {
                DoResume();
            }
            return false;
        }

        #endregion Métodos

        #region Abrir Conexão

        //==========================================================================

        public override void AbrirConexao()
        {
            // The base class opens first; only then is the transport chosen in the constructor set
            // up.
            base.AbrirConexao();

            switch (tipoConexao)
            {
                case TipoConexaoEnum.PortaSerial:
                    ConfigurarPortaSerial();
                    // DTR is held low while the port opens and raised afterwards. If raising it
                    // fails, it is set back to low and the port stays open.
                    serialPort.DtrEnable = false;
                    serialPort.Open();
                    try { serialPort.DtrEnable = true; }
                    catch (Exception) { serialPort.DtrEnable = false; }
                    break;
                case TipoConexaoEnum.SocketTCP:
                    ConfigurarSocket();
                    // Host and port both come from Preferences. A connection type outside the two
                    // cases opens nothing here.
                    socket.Connect(Preferences.SocketTCP, Preferences.PortaSocketTCP);
                    break;
            }
        }

        //==========================================================================

        #endregion Abrir Conexão

        #region Métodos auxiliares

        //==========================================================================

        protected override string GetRespostaSerialPort()
        {
            // Returns one whole frame, parentheses included, or an empty string on timeout. The
            // buffer and counter are fields, so partial data and the count carry over between
            // calls.
            string retorno = String.Empty;

            try
            {
                // Keeps reading until the buffer holds one whole "(...)" frame. With nothing
                // received, it gives up after about 100 sleeps of 100 ms (about 10 s) and returns
                // an empty string. Partial data that never forms a whole frame is dropped after
                // the same limit.
                while (true)
                {
                    respostaSerialPort += serialPort.ReadExisting();
                    ++timeoutSerialPort;

                    if (String.IsNullOrEmpty(respostaSerialPort))
                    {
                        if (timeoutSerialPort > 100)
                        {
                            timeoutSerialPort = 0;
                            respostaSerialPort = String.Empty;
                            break; //timeout
                        }
                        Thread.Sleep(100);
                        continue;
                    }

                    // A buffer that does not start with '(' never passes this test, so leading
                    // stray bytes hold the data until the timeout discards it all.
                    if (respostaSerialPort[0] == '(' && respostaSerialPort[respostaSerialPort.Length - 1] == ')')
                    {
                        // Splitting on ')' detects more than one frame in the buffer: "(0)" gives
                        // two parts, but "(A)(B)" gives three, which is thrown.
                        var arr = respostaSerialPort.Split(')');
                        if (arr.Length > 2)
                            throw new Exception("Buffer '" + resposta + "' da porta serial inválida.");

                        retorno = respostaSerialPort;
                        respostaSerialPort = String.Empty;
                        timeoutSerialPort = 0;
                        break;
                    }

                    if (timeoutSerialPort > 100)
                    {
                        timeoutSerialPort = 0;
                        respostaSerialPort = String.Empty;
                        break; //timeout
                    }
                    Thread.Sleep(100);
                }
            }
            catch
            {
                // Any exception clears the buffer and counter before rethrowing, so the next call
                // starts from an empty buffer.
                timeoutSerialPort = 0;
                respostaSerialPort = String.Empty;
                throw;
            }

            return retorno;
        }

        //==========================================================================

        private bool EnviarComandoLeituraIdentificadores(int indice, out string registroId, out string cartaoId, out string comando, out string resposta)
        {
            // The index is turned into decimal text and padded by the string overload, so 0
            // becomes "000000".
            return EnviarComandoLeituraIdentificadores(Convert.ToString(indice), out registroId, out cartaoId, out comando, out resposta);
        }

        //==========================================================================

        private bool EnviarComandoLeituraIdentificadores(string indice, out string registroId, out string cartaoId, out string comando, out string resposta)
        {
            // The outputs start empty, so callers see empty strings when the read fails.
            registroId = cartaoId = String.Empty;

            // The query is "?LF", the six-digit slot and a checksum.
            comando = MontarComando("?LF" + indice.PadLeftZero(6), true);

            resposta = EnviarComando(comando, true);

            // An empty reply, such as a serial timeout, returns false with resposta empty; callers
            // use that to choose the no-communication message.
            if (String.IsNullOrEmpty(resposta))
            {
                return false;
            }

            resposta = RemoverLimitador(resposta);

            // An "LF" reply carries the slot at 2..7 and the card at 14..29, and the scan in
            // ApagarIdentificador reads its bound from 8..13. Any other prefix returns false, with
            // resposta holding the stripped text.
            if (resposta.Substring(0, 2) == "LF")
            {
                registroId = resposta.Substring(2, 6);
                cartaoId = resposta.Substring(14, 16);
                return true;
            }

            return false;
        }

        //==========================================================================

        private static string MontarComando(string comando, bool isCalcularChecksum = false)
        {
            // With a checksum requested, "&LR0007" becomes "(&LR00078B)"; without one, the text is
            // only wrapped in parentheses.
            var checksum = isCalcularChecksum ? CalcularChecksum(comando) : string.Empty;
            comando = comando + checksum;

            return string.Format("({0})", comando);
        }

        //==========================================================================

        private static string RemoverLimitador(string resposta)
        {
            if (resposta.Length > 0)
            {
                // Every parenthesis anywhere in the text is removed, not only the outer pair.
                resposta = resposta.Replace("(", string.Empty).Replace(")", string.Empty);
            }
            return resposta;
        }

        //==========================================================================

        private static string CalcularChecksum(string comando)
        {
            // The ASCII byte values are summed, written as uppercase hex, and the last two digits
            // are kept, which equals the sum modulo 256. For example, "&LR0007" sums to 395, which
            // is 0x18B, so the result is "8B". A sum below 16 gives a single digit, which is not
            // zero-padded.
            var checksumTmp = Encoding.ASCII.GetBytes(comando.ToCharArray()).Aggregate(0, (current, b) => current + b);
            var checksumS = checksumTmp.ToString("X");
            return checksumS.Length > 2 ? checksumS.Substring(checksumS.Length - 2) : checksumS;
        }

        //==========================================================================

        public override string ToString()
        {
            // This name appears in the communication-failure messages built above.
            return "Companytec";
        }

        //==========================================================================

        #endregion Métodos auxiliares
    }
}
