/*
 * Final step for one order item. It parses the typed quantity and, when the quantity is positive,
 * calls GourmetBusiness.IncluirAtedimentoItem inside one transaction with the company's default
 * consumer client and terminal salesperson. Both NextPasso and PrevPasso lead back to
 * EmbalagemPasso with the same comanda, so products are asked for again until an empty entry ends
 * the order. Bad input returns false; a failed insert is rolled back and reported with ERRO AO
 * INSERIR O ITEM.
 */
using Veltatec.Terminal.Gertec.Classes.Contract;
using System;
using System.Threading;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Contract;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor;
using Veltatec.Data;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes
{
    public class EmbalagemQuantidadePasso : PassoVeltatec
    {
        public ProdutoConsultaVW ProdutoConsulta { get; set; }

        public decimal Quantidade { get; set; }
        public ComandaVW Comanda { get; internal set; }

        public EmbalagemQuantidadePasso(MicroTerminalVeltatec microTerminal) : base(microTerminal)
        {
            // Pause of 1000 ms after messages and after the QTD: prompt.
            base.SleepTime = 1000;
        }

        public override bool DoPasso(string palavra)
        {
            try
            {
                if (MicroTerminal.Palavra.Length > 0)
                {
                    try
                    {
                        // Text that fails conversion becomes 0, which the check below treats like
                        // any zero or negative amount: QUANTIDADE INVALIDA and false.
                        Quantidade = MicroTerminal.Palavra.ToDecimal();
                    }
                    catch
                    {
                        Quantidade = 0;
                    }

                    if (Quantidade > 0)
                    {
                        using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                        {
                            try
                            {
                                // The client lookup, the salesperson lookup and the item insertion
                                // all run in this transaction; the early returns for a missing
                                // client or salesperson exit without reaching CommitTransaction.
                                entityManager.BeginTransaction();

                                // The company comes from the terminal, and it drives both default
                                // lookups below.
                                var empresa = MicroTerminal.Empresa;

                                var cliente = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(entityManager, empresa);
                                if (cliente == null)
                                {
                                    this.ShowError("CLIENTE CONSUMIDOR NAO CONFIGURADO", "");
                                    return false;
                                }

                                var vendedor = PreferenciaEmpresaComandaBusiness.GetVendedorPadraoTerminal(entityManager, empresa);
                                if (vendedor == null)
                                {
                                    this.ShowError("VENDEDOR PADRAO NAO CONFIGURADO", "");
                                    return false;
                                }

                                // Failure comes back in the result's Exception rather than being
                                // thrown, so it is rethrown here to reach the rollback. Comanda
                                // and ProdutoConsulta must have been set by the earlier steps.
                                var returnIncluirItem = GourmetBusiness.IncluirAtedimentoItem(entityManager,
                                empresa,
                                vendedor.Id.ToDouble(),
                                Comanda.Id.ToDouble(),
                                ProdutoConsulta.ProdutoEmbalagem.Id.ToDouble(),
                                Quantidade,
                                true,
                                cliente);

                                if (returnIncluirItem.Exception != null)
                                {
                                    throw returnIncluirItem.Exception;
                                }

                                entityManager.CommitTransaction();

                                this.ShowMessage("     PEDIDO ENVIADO!!!", "");
                                return true;
                            }
                            catch (Exception ex)
                            {
                                // After the rollback and ShowError, the exception is rethrown to
                                // the outer catch, which overwrites the display with ERRO AO
                                // INSERIR O ITEM.
                                entityManager.RollbackTransaction();
                                this.ShowError(ex.Message, "");
                                throw;
                            }
                        }
                    }
                    MicroTerminal.LimparDisplay();
                    String line = "     QUANTIDADE";
                    MicroTerminal.EscreverDisplay(line);
                    line = "     INVALIDA!!!";
                    MicroTerminal.FeedLine();
                    MicroTerminal.EscreverDisplay(line);
                    Thread.Sleep(SleepTime);
                    return false;
                }
                // An empty entry returns false without writing to the display.
                return false;
            }
            catch
            {
                MicroTerminal.LimparDisplay();
                String line = "     ERRO AO INSERIR";
                MicroTerminal.EscreverDisplay(line);
                line = "     O ITEM!!!";
                MicroTerminal.FeedLine();
                MicroTerminal.EscreverDisplay(line);
                Thread.Sleep(SleepTime);
                // The failure path returns true, the same value as a successful insert.
                return true;
            }
        }

        /// <summary>
        /// Both directions build a fresh EmbalagemPasso with the same comanda; the chosen product
        /// and quantity are not carried over.
        /// </summary>
        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo NextPasso(string palavra)
        {
            try
            {
                var passo = new EmbalagemPasso(MicroTerminal);
                passo.Comanda = this.Comanda;
                return passo;
            }
            catch
            {
                throw;
            }
        }

        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo PrevPasso(string palavra)
        {
            try
            {
                var passo = new EmbalagemPasso(MicroTerminal);
                passo.Comanda = this.Comanda;
                return passo;
            }
            catch
            {
                throw;
            }
        }

        public override void PrintTerminal(int terminalId)
        {
            try
            {
                MicroTerminal.LimparDisplay();
                String line = "QTD:";
                MicroTerminal.EscreverDisplay(line);

                // The prompt is followed by the full 1000 ms pause.
                Thread.Sleep(SleepTime);
            }
            catch
            {
                throw;
            }
        }
    }
}
