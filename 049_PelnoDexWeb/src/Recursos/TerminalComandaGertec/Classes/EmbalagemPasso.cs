/*
 * Step that takes a packaging id, finds the product row for the terminal's company and default
 * price table, and passes it with the comanda to EmbalagemQuantidadePasso. An empty entry ends the
 * order, resetting the terminal's current step to a new ComandaPasso. The IsPrevPasso flag makes a
 * step reached by going back stay put on its first advance.
 */
using Veltatec.Terminal.Gertec.Classes.Contract;
using System;
using System.Threading;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Contract;
using PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor;
using Veltatec.Base.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System.Linq;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using Veltatec.Data;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes
{
    public class EmbalagemPasso : PassoVeltatec
    {
        public ProdutoConsultaVW ProdutoConsulta { get; set; }

        public ComandaVW Comanda { get; set; }

        public EmbalagemPasso(MicroTerminalVeltatec microTerminal) : base(microTerminal)
        {
            base.SleepTime = 700;
        }

        /// <summary>
        /// Pauses for this step's SleepTime, 700 ms.
        /// </summary>
        public override void Sleep()
        {
            Thread.Sleep(SleepTime);
        }

        public override Veltatec.Terminal.Gertec.Classes.Contract.Passo NextPasso(string palavra)
        {
            try
            {
                // A step built by PrevPasso returns itself once and clears the flag, so only the
                // following call moves to the quantity step.
                if (IsPrevPasso)
                {
                    IsPrevPasso = false;
                    return this;
                }

                var passo = new EmbalagemQuantidadePasso(MicroTerminal);
                passo.ProdutoConsulta = ProdutoConsulta;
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
                // With a product already chosen, going back gives a fresh EmbalagemPasso that
                // keeps the comanda but not the product; with no product chosen, it returns to
                // comanda entry.
                var passo = ProdutoConsulta != null ? (Veltatec.Terminal.Gertec.Classes.Contract.Passo)new EmbalagemPasso(MicroTerminal) { IsPrevPasso = true, Comanda = this.Comanda } : new ComandaPasso(MicroTerminal);
                return passo;
            }
            catch
            {
                throw;
            }
        }

        public override bool DoPasso(string palavra)
        {
            try
            {
                if (MicroTerminal.Palavra.Length > 0)
                {
                    // The value parsed here is the palavra argument, while the emptiness check
                    // above reads MicroTerminal.Palavra.
                    var embalagemId = palavra.ToDouble();

                    // Without a default price table the step returns false and writes nothing to
                    // the display.
                    var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(MicroTerminal.Empresa);
                    if (tabelaPreco == null)
                    {
                        return false;
                    }

                    var produtoConsulta = new ProdutoConsultaVW();
                    // Fetches at most one row, matching packaging id, company and price table,
                    // with only the packaging id and description loaded.
                    produtoConsulta = EntityUtils.GetAll(produtoConsulta,
                        ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id, () => produtoConsulta.ProdutoEmbalagem.Descricao),
                        DetachedCriteria.New(() => produtoConsulta.ProdutoEmbalagem.Id == embalagemId, () => produtoConsulta.Empresa.Id == MicroTerminal.Empresa.Id, () => produtoConsulta.TabelaPreco.Id == tabelaPreco.Id),
                        1)
                        .FirstOrDefault();

                    // A match replaces ProdutoConsulta; when nothing matches, the previous product
                    // stays set.
                    if (produtoConsulta != null)
                    {
                        ProdutoConsulta = produtoConsulta;
                        MicroTerminal.LimparDisplay();
                        // The id is printed with no decimals: id 15 with description CAIXA shows
                        // 15 - CAIXA.
                        var line = string.Format("{0:0} - {1}",
                                         ProdutoConsulta.ProdutoEmbalagem.Id,
                                         ProdutoConsulta.ProdutoEmbalagem.Descricao);
                        MicroTerminal.EscreverDisplay(line);
                        Thread.Sleep(SleepTime);
                        return true;
                    }
                    MicroTerminal.LimparDisplay();
                    String line2 = "     EMBALAGEM";
                    MicroTerminal.EscreverDisplay(line2);
                    line2 = "     INVALIDA!!!";
                    MicroTerminal.FeedLine();
                    MicroTerminal.EscreverDisplay(line2);
                    Thread.Sleep(SleepTime);
                    return false;

                }

                // An empty entry finishes the order: the terminal is switched straight to a new
                // ComandaPasso here, and false is returned after PEDIDO FINALIZADO.
                var passo = new ComandaPasso(MicroTerminal);
                MicroTerminal.PassoAtual = passo;
                MicroTerminal.LimparDisplay();
                String line1 = "     PEDIDO";
                MicroTerminal.EscreverDisplay(line1);
                line1 = "     FINALIZADO!!!";
                MicroTerminal.FeedLine();
                MicroTerminal.EscreverDisplay(line1);
                Thread.Sleep(SleepTime);
                return false;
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
                var line = "Produto:";
                MicroTerminal.EscreverDisplay(line);
            }
            catch
            {
                throw;
            }
        }


    }
}
