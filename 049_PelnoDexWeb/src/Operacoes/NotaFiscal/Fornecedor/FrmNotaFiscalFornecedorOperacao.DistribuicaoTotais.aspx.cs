/*
 * Covers three jobs on the supplier invoice page: assigning fuel from an invoice item to station
 * tanks, recomputing and saving the invoice totals, and starting a new invoice from its header
 * fields. The fuel confirm handler reads its keys from hidden fields. It checks the tank's product
 * and the quantity still free, then saves, all in one transaction, and afterwards refreshes the
 * windows and grids. Starting a note validates the header, creates the note through the business
 * layer, copies its identifying values into hidden fields and locks those fields. Totals come from
 * per-tax business queries, are shown in the form and are written back to the page's current note.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Saves one assignment of an invoice item's quantity to a tank. It is a new record, or the
        /// record whose key is in hiddenDistribuirCombustivelPrimaryKey. Reads, checks and save
        /// share one transaction. Any failure is rolled back and shown as a message rather than
        /// propagated, so the caller never sees an exception.
        /// </summary>
        private void btnConfirmarDistribuirCombustivel_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // The item being distributed is identified only by this hidden field; without
                    // it there is nothing to attach the distribution to, so it fails before any
                    // lookup.
                    if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoItemDistribuicao.StatelessValue)))
                    {
                        throw new Exception("Erro: Produto Item não localizado.");
                    }

                    PostoCombustivelDistribuicaoTanqueVO distribuicao = new PostoCombustivelDistribuicaoTanqueVO();

                    // A non-empty key means an edit. The stored record is loaded with its tank,
                    // quantity and audit fields, so its current quantity can be credited back in
                    // the availability check below. An empty key keeps the fresh object, which is
                    // stamped with DataInclusao instead.
                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenDistribuirCombustivelPrimaryKey.StatelessValue)))
                    {
                        distribuicao = EntityUtils.GetEntityByCriteria<PostoCombustivelDistribuicaoTanqueVO>(em, distribuicao, ExpressionList.New(
                            new Expression<Func<object>>[]
                            {
                            () => distribuicao.PostoCombustivelTanque.Id,
                            () => distribuicao.PostoCombustivelTanque.Descricao,
                            () => distribuicao.Quantidade,
                            () => distribuicao.DataAlteracao,
                            () => distribuicao.DataInclusao,
                            () => distribuicao.UsuarioAlteracao.Id
                            }),
                            DetachedCriteria.NewFromKeys<PostoCombustivelDistribuicaoTanqueVO>(distribuicao, FormaterUtils.FormatString(hiddenDistribuirCombustivelPrimaryKey.StatelessValue)));

                        distribuicao.DataAlteracao = DateTime.Now;
                    }
                    else
                    {
                        distribuicao.DataInclusao = DateTime.Now;
                    }

                    NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

                    // Only the item's Id and its product Id are fetched, which is what the tank
                    // compatibility check needs.
                    notaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorItemVO>(em, notaFiscalFornecedorItem, ExpressionList.New(
                        new Expression<Func<object>>[]
                        {
                            () => notaFiscalFornecedorItem.Id,
                            () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id
                        }),
                        DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItem, FormaterUtils.FormatString(hiddenProdutoItemDistribuicao.StatelessValue)));


                    PostoCombustivelTanqueVO postoCombustivelTanque = new PostoCombustivelTanqueVO();

                    // The tank comes from the selector control; its Produto.Id is loaded so it can
                    // be compared with the item's product.
                    postoCombustivelTanque = txtDestribuicaoTanque.GetEntity<PostoCombustivelTanqueVO>(em, ExpressionList.NewArray(
                        new Expression<Func<object>>[]
                        {
                            () => postoCombustivelTanque.Id,
                            () => postoCombustivelTanque.Descricao,
                            () => postoCombustivelTanque.Produto.Id,
                        }));

                    // A tank accepts one product. For example, a tank holding product 7 rejects an
                    // item whose packaging points to product 12, before any quantity is checked.
                    if (postoCombustivelTanque.Produto.Id != notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id)
                    {
                        throw new Exception("O tanque selecionado não recebe esse tipo de combustível.");
                    }

                    var boundPostoCombustivelDistribuicaoTanqueVW = new PostoCombustivelDistribuicaoTanqueVW();

                    // Reads the not-yet-distributed quantity from the view row for this item,
                    // matched by item Id and by the invoice's number, issuer, model, series and
                    // company.
                    boundPostoCombustivelDistribuicaoTanqueVW = EntityUtils.GetEntityByCriteria<PostoCombustivelDistribuicaoTanqueVW>(em, boundPostoCombustivelDistribuicaoTanqueVW, ExpressionList.NewArray(new Expression<Func<object>>[]
                    {
                        () => boundPostoCombustivelDistribuicaoTanqueVW.QuantidadeNaoDistribuida,
                    }),
                    DetachedCriteria.New(new Expression<Func<bool>>[]
                    {
                        () => boundPostoCombustivelDistribuicaoTanqueVW.NotaFiscalFornecedorItem.Id == notaFiscalFornecedorItem.Id,
                        () => boundPostoCombustivelDistribuicaoTanqueVW.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero,
                        () => boundPostoCombustivelDistribuicaoTanqueVW.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id,
                        () => boundPostoCombustivelDistribuicaoTanqueVW.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id,
                        () => boundPostoCombustivelDistribuicaoTanqueVW.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie,
                        () => boundPostoCombustivelDistribuicaoTanqueVW.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id,
                    }));

                    // An edit replaces the record's old quantity, so that quantity is added back
                    // to what is free. Example: 200 undistributed and the record currently holds
                    // 300; asking for 450 passes because 500 ≥ 450, while asking for 550 fails and
                    // the message reports 500. The test is strict less-than, so requesting exactly
                    // the available amount is accepted.
                    if ((boundPostoCombustivelDistribuicaoTanqueVW.QuantidadeNaoDistribuida + distribuicao.Quantidade) < txtDestribuicaoTanqueQuantidade.GetDecimalValue())
                    {
                        decimal soma = boundPostoCombustivelDistribuicaoTanqueVW.QuantidadeNaoDistribuida + distribuicao.Quantidade;

                        throw new Exception("Quantidade superior a quantidade disponível para distribuição. Quantidade para distribuição: " + soma);
                    }

                    // Item and tank are assigned only after both checks pass. The user is
                    // overwritten with the logged user on every save, edits included, while the
                    // dates set above are kept.
                    distribuicao.NotaFiscalFornecedorItem = notaFiscalFornecedorItem;
                    distribuicao.PostoCombustivelTanque = postoCombustivelTanque;
                    distribuicao.Quantidade = txtDestribuicaoTanqueQuantidade.GetDecimalValue();
                    distribuicao.UsuarioAlteracao = this.Page.GetUsuarioLogado();

                    em.Save(distribuicao);

                    // The windows are touched only after the commit succeeds, so a failed save
                    // leaves the entry window open with the user's input.
                    em.CommitTransaction();

                    this.windowDistribuirCombustivel.Hide();
                    this.windowDistribuicaoCombustivelGrid.Reload();

                    // Cleared only after a save, so the next window opening starts as a new
                    // assignment; on failure the window stays open on the record being edited.
                    this.hiddenDistribuirCombustivelPrimaryKey.StatelessValue = string.Empty;
                }
                catch (ConflictingKeysException)
                {
                    // A key conflict on save is reported as this tank already being linked to the
                    // item, using the text typed in the tank selector.
                    ControlUtils.ShowMessageBox("O tanque número: " + txtDestribuicaoTanque.Text + " já está vinculado com este item.");
                    em.RollbackTransaction();
                }
                catch (Exception ex)
                {
                    // Rollback comes before the message so nothing from this attempt remains in
                    // the transaction when the error is shown.
                    em.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex);
                }

                // Runs after a success and after either catch, because both catches swallow the
                // exception; the product grid is refreshed whatever the outcome.
                this.gridProdutosDistribuicaoCombustivel.Reload();
            }
        }

        private void btnFecharDistribuicao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            // Only hides the grid window; no data is saved or cleared.
            this.windowDistribuicaoCombustivelGrid.Hide();
        }

        private void btnCancelarDistribuicaoCombustivel_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            this.windowDistribuirCombustivel.Hide();
            // Clearing the key makes the next confirm create a new record instead of editing the
            // one that was open when the user cancelled.
            this.hiddenDistribuirCombustivelPrimaryKey.StatelessValue = string.Empty;
        }

        /// <summary>
        /// Runs the two-argument overload inside its own entity manager and transaction. On failure
        /// it rolls back and rethrows; the outer catch rethrows unchanged, so the caller receives
        /// the original exception.
        /// </summary>
        private void CalcularTotais(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        CalcularTotais(em, notaFiscalFornecedor);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the caller's entity manager and transaction. It fills each tax and value total on
        /// the given note from business queries, derives the note total, shows the values on the
        /// form and saves. The save writes this.NotaFiscalFornecedor, not the parameter, so the
        /// computed values persist only when the caller passes the page's current note.
        /// </summary>
        private void CalcularTotais(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            notaFiscalFornecedor.BaseCalculoIcmsValor = NotaFiscalFornecedorBusiness.GetTotalBaseIcms(em, notaFiscalFornecedor);
            notaFiscalFornecedor.IcmsValor = NotaFiscalFornecedorBusiness.GetTotalIcms(em, notaFiscalFornecedor);
            notaFiscalFornecedor.BaseCalculoIcmsStValor = NotaFiscalFornecedorBusiness.GetTotalBaseIcmsSt(em, notaFiscalFornecedor);
            notaFiscalFornecedor.IcmsStValor = NotaFiscalFornecedorBusiness.GetTotalIcmsSt(em, notaFiscalFornecedor);
            notaFiscalFornecedor.IcmsDesoneradoValor = NotaFiscalFornecedorBusiness.GetTotalIcmsDesonerado(em, notaFiscalFornecedor);
            notaFiscalFornecedor.FcpValor = NotaFiscalFornecedorBusiness.GetTotalFcp(em, notaFiscalFornecedor);
            notaFiscalFornecedor.FcpStValor = NotaFiscalFornecedorBusiness.GetTotalFcpSt(em, notaFiscalFornecedor);
            notaFiscalFornecedor.IpiValor = NotaFiscalFornecedorBusiness.GetTotalIpi(em, notaFiscalFornecedor);
            notaFiscalFornecedor.PisValor = NotaFiscalFornecedorBusiness.GetTotalPis(em, notaFiscalFornecedor);
            notaFiscalFornecedor.CofinsValor = NotaFiscalFornecedorBusiness.GetTotalCofins(em, notaFiscalFornecedor);
            notaFiscalFornecedor.TotalProdutosValor = NotaFiscalFornecedorBusiness.GetTotalProdutos(em, notaFiscalFornecedor);
            notaFiscalFornecedor.FreteValor = NotaFiscalFornecedorBusiness.GetTotalFrete(em, notaFiscalFornecedor);
            notaFiscalFornecedor.SeguroValor = NotaFiscalFornecedorBusiness.GetTotalSeguro(em, notaFiscalFornecedor);
            notaFiscalFornecedor.DescontoValor = NotaFiscalFornecedorBusiness.GetTotalDesconto(em, notaFiscalFornecedor);
            notaFiscalFornecedor.OutrasDespesasValor = NotaFiscalFornecedorBusiness.GetTotalOutrasDespesas(em, notaFiscalFornecedor);

            // The note total is products minus discount minus exempted ICMS, plus freight,
            // insurance, other expenses, ICMS ST, FCP ST and IPI. Example: 1000 − 50 − 0 + 30 + 10
            // + 5 + 100 + 2 + 20 = 1117. ICMS, FCP, PIS and COFINS are stored but do not enter
            // this sum.
            notaFiscalFornecedor.TotalNotaValor = (notaFiscalFornecedor.TotalProdutosValor - notaFiscalFornecedor.DescontoValor) - notaFiscalFornecedor.IcmsDesoneradoValor + notaFiscalFornecedor.FreteValor + notaFiscalFornecedor.SeguroValor + notaFiscalFornecedor.OutrasDespesasValor + notaFiscalFornecedor.IcmsStValor + notaFiscalFornecedor.FcpStValor + notaFiscalFornecedor.IpiValor;

            // Processando resultados
            this.txtBaseCalculoIcms.SetTextValue(notaFiscalFornecedor.BaseCalculoIcmsValor);
            this.txtValorIcms.SetTextValue(notaFiscalFornecedor.IcmsValor);
            this.txtBaseCalculoIcmsSt.SetTextValue(notaFiscalFornecedor.BaseCalculoIcmsStValor);
            this.txtValorIcmsSt.SetTextValue(notaFiscalFornecedor.IcmsStValor);
            this.txtValorProdutos.SetTextValue(notaFiscalFornecedor.TotalProdutosValor);
            this.txtValorFrete.SetTextValue(notaFiscalFornecedor.FreteValor);
            this.txtValorSeguro.SetTextValue(notaFiscalFornecedor.SeguroValor);
            this.txtValorDesconto.SetTextValue(notaFiscalFornecedor.DescontoValor);
            this.txtValorOutrasDespesas.SetTextValue(notaFiscalFornecedor.OutrasDespesasValor);
            this.txtValorIpi.SetTextValue(notaFiscalFornecedor.IpiValor);
            this.txtValorPis.SetTextValue(notaFiscalFornecedor.PisValor);
            this.txtValorCofins.SetTextValue(notaFiscalFornecedor.CofinsValor);
            this.txtValorIcmsDesonerado.SetTextValue(notaFiscalFornecedor.IcmsDesoneradoValor);
            this.txtValorFcpSt.SetTextValue(notaFiscalFornecedor.FcpStValor);
            // The total goes to a label as formatted text rather than to a numeric field; FcpValor
            // is computed above but has no field filled here.
            this.lblTotal.Text = FormaterUtils.FormatDecimalFlex(notaFiscalFornecedor.TotalNotaValor);


            // The lambdas name the properties handed to Save; FcpValor is not among them.
            em.Save(this.NotaFiscalFornecedor, () => this.NotaFiscalFornecedor.BaseCalculoIcmsValor,
                                               () => this.NotaFiscalFornecedor.IcmsValor,
                                               () => this.NotaFiscalFornecedor.IcmsDesoneradoValor,
                                               () => this.NotaFiscalFornecedor.BaseCalculoIcmsStValor,
                                               () => this.NotaFiscalFornecedor.IcmsStValor,
                                               () => this.NotaFiscalFornecedor.FcpStValor,
                                               () => this.NotaFiscalFornecedor.IpiValor,
                                               () => this.NotaFiscalFornecedor.PisValor,
                                               () => this.NotaFiscalFornecedor.CofinsValor,
                                               () => this.NotaFiscalFornecedor.TotalProdutosValor,
                                               () => this.NotaFiscalFornecedor.FreteValor,
                                               () => this.NotaFiscalFornecedor.SeguroValor,
                                               () => this.NotaFiscalFornecedor.DescontoValor,
                                               () => this.NotaFiscalFornecedor.OutrasDespesasValor,
                                               () => this.NotaFiscalFornecedor.TotalNotaValor);
        }

        /// <summary>
        /// Starts the note from the header fields. ValidarNotaFiscal throws instead of returning
        /// false, so any missing field ends here in the catch, which shows only the message text,
        /// and no note is created.
        /// </summary>
        private void btnIniciarNota_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                string serie;
                string numero;
                EfdCfopVO cfop;
                if (ValidarNotaFiscal(out pessoa, out modelo, out serie, out numero, out cfop))
                {
                    // The header is built from the form plus the logged company and user; the
                    // number text is converted to double.
                    this.NotaFiscalFornecedor = NotaFiscalFornecedorBusiness.IniciarNotaFornecedor(
                        new NotaFiscalFornecedorArgs
                        {
                            Empresa = this.Page.GetEmpresaLogada(),
                            Usuario = this.Page.GetUsuarioLogado(),
                            Pessoa = pessoa,
                            Modelo = modelo,
                            Serie = serie,
                            Numero = ConvertibleUtils.ToDouble(numero),
                            Chave = this.txtChave.Text,
                            Cfop = cfop,
                            DataEmissao = this.txtDataEmissao.GetDateTime(),
                            DataLancamento = this.txtDataLancamento.GetDateTime(),
                            DataSaida = this.txtDataSaida.GetDateTime(),
                            HoraSaida = this.txtHoraSaida.GetTime(),
                            IsNaoContabilizaEstoque = chkNaoContabilizaEstoque.Checked
                        });

                    // The new note's key and identifying values are kept in hidden fields, so
                    // later direct events on this page can refer to the same note.
                    this.hiddenNotaPrimaryKey.StatelessValue = NotaFiscalFornecedor.PrimaryKey;
                    this.hiddenEmpresa.StatelessValue = NotaFiscalFornecedor.Empresa.Id;
                    this.hiddenPessoa.StatelessValue = NotaFiscalFornecedor.Pessoa.Id;
                    this.hiddenModelo.StatelessValue = NotaFiscalFornecedor.Modelo.Id;
                    this.hiddenSerie.StatelessValue = NotaFiscalFornecedor.Serie;
                    this.hiddenNumero.StatelessValue = NotaFiscalFornecedor.Numero;

                    // The checkbox is reset from the returned note so the form shows the value
                    // actually stored.
                    this.chkNaoContabilizaEstoque.Checked = this.NotaFiscalFornecedor.IsNaoContabilizaEstoque;

                    // The identifying fields are locked first, then focus moves to the access key
                    // and the panels for the rest of the note are enabled.
                    DisablePrimaryControls();
                    this.txtChave.Focus();
                    EnablePanels(true);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Once a note exists, the start button and the fields that identify it are disabled, so
        /// its identity can't change afterwards, and confirming becomes available. CFOP, access key
        /// and dates are not disabled here.
        /// </summary>
        private void DisablePrimaryControls()
        {
            this.btnIniciarNota.Disabled = true;
            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;
            this.btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Checks the header fields in a fixed order and throws at the first missing one after
        /// focusing its control, so the user lands on the field to fix. It never returns false;
        /// true means every check passed. The read values go out through the out parameters.
        /// </summary>
        public bool ValidarNotaFiscal(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out string serie, out string numero, out EfdCfopVO cfop)
        {
            pessoa = this.txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                this.txtPessoa.Focus();
                throw new Exception("Selecione um emitente para a nota.");
            }

            modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                this.txtModelo.Focus();
                throw new Exception("Selecione um modelo para a nota.");
            }

            serie = this.txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                this.txtSerie.Focus();
                throw new Exception("Insira a série da nota.");
            }

            numero = this.txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                this.txtNumero.Focus();
                throw new Exception("Insira o número da nota.");
            }

            cfop = this.txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                this.txtCfop.Focus();
                throw new Exception("Selecione um CFOP para a nota.");
            }

            // The access key is required only when the model Id is "55" or "65"; other models may
            // leave it blank.
            if (modelo.Id == "55" || modelo.Id == "65")
            {
                if (StringUtils.IsEmpty(this.txtChave.Text))
                {
                    this.txtChave.Focus();
                    throw new Exception("Insira a chave da nota.");
                }
            }

            // Dates and time are checked only as non-empty text; converting them happens later, in
            // the caller's GetDateTime and GetTime calls.
            if (StringUtils.IsEmpty(this.txtDataEmissao.Text))
            {
                this.txtDataEmissao.Focus();
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataLancamento.Text))
            {
                this.txtDataLancamento.Focus();
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataSaida.Text))
            {
                this.txtDataSaida.Focus();
                throw new Exception("Insira a Data de Saída da nota.");
            }

            if (StringUtils.IsEmpty(this.txtHoraSaida.Text))
            {
                this.txtHoraSaida.Focus();
                throw new Exception("Insira a Hora de Saída da nota.");
            }

            return true;
        }
    }
}
