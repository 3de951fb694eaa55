/*
 * Polls the controller behind the EZInterface native calls and turns each pending delivery into a
 * LeituraAbastecimentoEventArgs saved through an IAplicacao built by AplicacaoFactory from
 * Preferences.Aplicacao. It can also set nozzle prices. AbrirConexao logs on only while
 * IsComunicando is false, and LerAbastecimento does nothing while EZInterface.TestConnection
 * returns non-zero. Native calls return integer codes where GOOD_RESULT means success. The two
 * GoodResult overloads either throw InvalidOperationException or hand back a message built from
 * EZInterface.ResultString. Progress and errors reach the base class through
 * OnRespostaAbastecimentoInit, OnRespostaAbastecimentoFinaly and OnErroRespostaComando.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Enums;
using Veltatec.Bombas.Monitor.Unmanaged;
using Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator;

namespace Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator
{
    public class EZTech : Tecnologia
    {
        /// <summary>
        /// The only code treated as success; every other value is turned into an error through
        /// ResultString.
        /// </summary>
        private const int GOOD_RESULT = 0;
        private readonly string serverAdress;
        private readonly short callPortNo;
        private readonly short eventsPort;

        /// <summary>
        /// XmlException, whether from the factory's database setup or from a missing server
        /// setting, passes through unchanged. Any other failure, including the factory's
        /// InvalidOperationException for an unsupported system, is wrapped in a plain Exception.
        /// </summary>
        public EZTech(Form owner)
        {
            try {
                this.owner = owner;

                aplicacao = AplicacaoFactory.CreateIntegrator(Preferences.Aplicacao);

                if (string.IsNullOrEmpty(Preferences.EZTechServer)) {
                    throw new System.Xml.XmlException("É necessário informar o IP ou Nome do servidor " + this.ToString() + ".");
                }

                this.tipoConexao = TipoConexaoEnum.SocketTCP;
                this.serverAdress = Preferences.EZTechServer;
                // The configured ports are narrowed to short, the type later passed to
                // ClientLogonEx.
                this.callPortNo = (short)Preferences.EZTechCallPort;
                this.eventsPort = (short)Preferences.EZTechEventsPort;
            } catch (System.Xml.XmlException) {
                throw;
            } catch (Exception e) {
                throw new Exception(string.Format("Falha ao criar classe integradora com o Sistema Gestor:\n{0}", e.Message));
            }
        }

        /// <summary>
        /// Each pass reads the delivery count, then handles deliveries from the highest ordinal
        /// down. Each delivery is locked, saved, cleared and announced in that order.
        /// </summary>
        public override void LerAbastecimento()
        {
            try {
                if (EZInterface.TestConnection() != GOOD_RESULT) {
                    return;
                }

                int deliveriesCount = 0;

                GoodResult(EZInterface.GetDeliveriesCount(ref deliveriesCount));

                if (deliveriesCount == 0) {
                    return;
                }

                // Counts down, so with three deliveries the ordinals visited are 3, 2 and then 1.
                // The init event fires before each one, even if that delivery is later skipped.
                for (int p = deliveriesCount; p > 0; p--) {
                    this.OnRespostaAbastecimentoInit(EventArgs.Empty);

                    int h = 0;
                    GoodResult(EZInterface.GetDeliveryByOrdinal(p, ref h));
                    int hoseNo = 0;
                    short dispenserNo = 0;
                    short dispenserSideXref = 0;
                    double d_u = 0D;
                    short priceLevelNo = 0;
                    double d_d = 0D;
                    double val = 0D;
                    double d_tot = 0D;
                    DateTime dateTime_start = default(DateTime);
                    int _deliveryStatus = 0;
                    int _customerNo = 0;
                    int _customerIdentificationCode = 0;
                    int customerIdentificationCode = 0;
                    DateTime dateTime_end = default(DateTime);
                    double d_preset = 0D;
                    double val1 = 0D;
                    double val2 = 0D;
                    double d_ov = 0D;
                    double d_tank_o = 0D;
                    double val3 = 0D;
                    long _odometerValue = 0;
                    int _odometerErrorCode = 0;
                    int _deliveryOPTStatus = 0;

                    // Of these outputs, hoseNo, d_tot, d_u, d_d, d_ov, dateTime_start and
                    // _customerIdentificationCode feed the event args. dispenserNo,
                    // dispenserSideXref and _deliveryStatus drive the lock and clear steps.
                    GoodResult(EZInterface.GetDeliveryPropertiesEx3(h, ref hoseNo, ref dispenserNo, ref dispenserSideXref,
                        ref d_u, ref priceLevelNo, ref d_d, ref d_tot, ref val, ref dateTime_start, ref _customerNo,
                        ref _deliveryStatus, ref _customerIdentificationCode, ref customerIdentificationCode, ref dateTime_end,
                        ref d_preset, ref val1, ref val2, ref d_ov, ref d_tank_o, ref val3,
                        ref _odometerValue, ref _odometerErrorCode, ref _deliveryOPTStatus));

                    // Only deliveries reporting status -1 are processed; any other status is
                    // skipped without locking.
                    if (_deliveryStatus != -1) {
                        continue;
                    }

                    // A delivery that cannot be locked is skipped and the poll goes on.
                    string lockMsg;
                    if (!GoodResult(EZInterface.LockDelivery(h), out lockMsg)) {
                        continue;
                    } else {
                        // Marking the delivery as locked is what allows ClearDelivery at the end
                        // of this iteration.
                        _deliveryStatus = 1;
                    }

                    // Bico is the hose number as text, which GetBico matches against the nozzle
                    // code. An identification code of -1 gives a null IdentificacaoId, while 1234
                    // gives "1234".
                    LeituraAbastecimentoEventArgs args = new LeituraAbastecimentoEventArgs() {
                        Bico = Convert.ToString(hoseNo),
                        TotalPagar = Convert.ToDecimal(d_tot),
                        Volume = Convert.ToDecimal(d_u),
                        PrecoUnitario = Convert.ToDecimal(d_d),
                        Encerrante = Convert.ToDecimal(d_ov),
                        DataHora = dateTime_start,
                        IdentificacaoId = _customerIdentificationCode != -1 ? Convert.ToString(_customerIdentificationCode) : null
                    };

                    // A database-connection failure or any unexpected error is reported and ends
                    // the whole poll, leaving this delivery locked and not cleared.
                    // InvalidOperationException, such as a missing company or nozzle, is rethrown
                    // and then reported and rethrown again by the outer catch.
                    try {
                        aplicacao.SalvarAbastecimento(args);
                    } catch (OperationCanceledException e) {
                        string msg = string.Format("Falha ao gravar abastecimento no banco de dados:\n{0}", e.Message);
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs() { Erro = msg, Exception = e, Metodo = new StackTrace().GetFrame(0).GetMethod().Name });
                        return;
                    } catch (System.InvalidOperationException e) {
                        string msg = string.Format("Falha ao gravar abastecimento no banco de dados:\n{0}", e.Message);
                        throw new System.InvalidOperationException(msg);
                    } catch (Exception e) {
                        string msg = string.Format("Falha ao gravar abastecimento no banco de dados:\n{0}", e.Message);
                        OnErroRespostaComando(new ErroRespostaComandoEventArgs() { Erro = msg, Exception = e, Metodo = new StackTrace().GetFrame(0).GetMethod().Name });
                        return;
                    }

                    try {
                        // Clearing runs only for a delivery locked in this pass and not when
                        // dispenserNo is 3. A failure here becomes a plain Exception, which the
                        // outer catch reports without rethrowing.
                        if (_deliveryStatus == 1 && dispenserNo != 3) {
                            GoodResult(EZInterface.ClearDelivery(h, dispenserSideXref));
                        }
                    } catch (Exception e) {
                        string msg = string.Format("Falha ao incrementar próximo abastecimento: {0}", e.Message);
                        throw new Exception(msg);
                    }

                    // Fires only after the save and the clear step have both completed.
                    this.OnRespostaAbastecimentoFinaly(args);
                }
            } catch (System.InvalidOperationException e) {
                OnErroRespostaComando(new ErroRespostaComandoEventArgs() { Erro = e.Message, Exception = e, Metodo = new StackTrace().GetFrame(0).GetMethod().Name });
                throw;
            } catch (Exception e) {
                string msg = string.Format("Erro ao enviar comando:\n{0}", e.Message);
                OnErroRespostaComando(new ErroRespostaComandoEventArgs() { Erro = msg, Exception = e, Metodo = new StackTrace().GetFrame(0).GetMethod().Name });
            }
        }

        /// <summary>
        /// Scans hoses 1..count and compares bico, converted to int, with the value
        /// GetHoseByOrdinal returns. For example, "7" matches the ordinal whose value is 7. It
        /// returns false with mensagem set when a native call fails, and false with mensagem null
        /// when nothing matches. A non-numeric bico throws FormatException, which is reported and
        /// rethrown.
        /// </summary>
        public override bool AlterarPreco(string bico, decimal preco, out string mensagem)
        {
            mensagem = null;
            try {
                double factorPositive = (double)preco;
                double factorNegative = (double)preco;

                if (!GoodResult(EZInterface.TestConnection(), out mensagem)) {
                    return false;
                }

                int c = 0;
                if (!GoodResult(EZInterface.GetHosesCount(ref c), out mensagem)) {
                    return false;
                }

                for (int i = 1; i <= c; i++) {
                    int h = 0;
                    if (!GoodResult(EZInterface.GetHoseByOrdinal(i, ref h), out mensagem)) {
                        return false;
                    }

                    if (h == Convert.ToInt32(bico)) {
                        // Both price arguments receive the same converted value.
                        return GoodResult(EZInterface.SetHosePrices(h, 2, 1, factorPositive, factorNegative), out mensagem);
                    }
                }
            } catch (Exception e) {
                string msg = string.Format("Erro ao enviar comando:\n{0}", e.Message);
                OnErroRespostaComando(new ErroRespostaComandoEventArgs() { Erro = msg, Exception = e, Metodo = "AlterarPreco" });
                throw;
            }
            return false;
        }

        /// <summary>
        /// True only while TestConnection returns GOOD_RESULT; AbrirConexao and DesconectarCliente
        /// both use this check.
        /// </summary>
        protected override bool GetIsComunicando()
        {
            return EZInterface.TestConnection() == GOOD_RESULT;
        }

        /// <summary>
        /// Either returns true or throws, never returning false, which is why callers ignore its
        /// result.
        /// </summary>
        private bool GoodResult(int res)
        {
            if (res == GOOD_RESULT) {
                return true;
            }

            string msg = EZInterface.ResultString(res);
            throw new System.InvalidOperationException("EZ Error: (" + res.ToString() + ") " + msg);
        }

        /// <summary>
        /// Non-throwing variant: on failure it returns false with msg set to the error code and its
        /// ResultString text.
        /// </summary>
        private bool GoodResult(int res, out string msg)
        {
            msg = null;
            bool result = res == GOOD_RESULT;
            if (!result) {
                msg = "EZ Error: (" + res.ToString() + ") " + EZInterface.ResultString(res);
            }
            return result;
        }

        /// <summary>
        /// The base class runs first, then logon happens only while no connection is detected. A
        /// failed logon throws InvalidOperationException.
        /// </summary>
        public override void AbrirConexao()
        {
            base.AbrirConexao();
            if (!this.IsComunicando) {
                GoodResult(EZInterface.ClientLogonEx(30, 1, this.serverAdress, this.callPortNo, this.eventsPort, 10000, 0, new IntPtr(0), 0));
            }
        }

        /// <summary>
        /// Any exception from logging off is discarded, so closing does not throw.
        /// </summary>
        public override void FecharConexao()
        {
            try {
                this.DesconectarCliente();
            } catch { }
        }

        public override string ToString()
        {
            return "EZTech";
        }

        /// <summary>
        /// Logs off only while TestConnection still succeeds; otherwise nothing is called.
        /// </summary>
        private void DesconectarCliente()
        {
            if (this.IsComunicando) {
                EZInterface.ClientLogoff();
            }
        }
    }
}
