/*
 * Starts a company-issued invoice from the page's header fields. The button handler validates the
 * model, series, CFOP, recipient and fiscal regime, asks the business layer to create the note,
 * and writes the created note's number, key values and dates back into the page. Validation opens
 * its own entity manager scope, which is released before the business call. After a successful
 * start, the identifying controls are locked and the detail panels are enabled. Any exception,
 * including validation messages, is shown to the user in a message box.
 */
using Ext.Net;
using PelnoDex.Web.Gui.Web.Pages;
using System;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using System.Data;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        #region Events

        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                // The company's default for not counting stock is read before validation and
                // passed to the business call, which uses it to set the new note's flag.
                bool isNotaNaoContabilizaEstoquePadrao = PreferenciaEmpresaEFDBusiness.IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao(empresa);

                PessoaVO destinatario;
                NotaFiscalModeloVO modelo;
                string serie;
                EfdCfopVO cfop;

                // The shown validation either returns true or throws, so a failed check leaves
                // through the catch block below rather than through this condition.
                if (ValidarNotaFiscal(out destinatario, out modelo, out serie, out cfop))
                {
                    // The emission date and hour are combined into one DateTime, while the exit
                    // date and exit hour are passed separately.
                    NotaFiscalPropria = NotaFiscalPropriaBusiness.IniciarNotaPropria(
                        new NotaFiscalPropriaArgs
                        {
                            Empresa = PageUtils.GetEmpresaLogada(Page),
                            Usuario = PageUtils.GetUsuarioLogado(Page),
                            Modelo = modelo,
                            Serie = serie,
                            Pedido = txtPedido.GetDoubleNullValue(),
                            Chave = txtChave.Text,
                            Cfop = cfop,
                            DataEmissao = DateTimeUtils.CreateDateTime(txtDataEmissao.GetDateTime(), txtHoraEmissao.GetTimeSpan()),
                            DataLancamento = txtDataLancamento.GetDateTime(),
                            DataSaida = txtDataSaida.GetDateTime(),
                            HoraSaida = txtHoraSaida.GetTimeSpan(),
                            DestinatarioPessoa = destinatario,
                            Observacao = txtObservacao.Text,
                            Finalidade = cmbFinalidadeNota.GetValue<FinalidadeNFeEnum>(),
                            PresencaComprador = cmbPresencaComprador.GetValue<PresencaCompradorEnum>(),
                            IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao = isNotaNaoContabilizaEstoquePadrao
                        });

                    // The note number comes from the business call, so it is written into the
                    // field only after the note exists.
                    txtNumero.SetTextValue(NotaFiscalPropria.Numero, false);

                    // Hidden fields keep the note's primary key and its company, model, series and
                    // number on the page, so these values go with the page.
                    hiddenNotaPrimaryKey.StatelessValue = NotaFiscalPropria.PrimaryKey;
                    hiddenEmpresa.StatelessValue = NotaFiscalPropria.Empresa.Id;
                    hiddenModelo.StatelessValue = NotaFiscalPropria.Modelo.Id;
                    hiddenSerie.StatelessValue = NotaFiscalPropria.Serie;
                    hiddenNumero.StatelessValue = NotaFiscalPropria.Numero;

                    // Dates are written back from the returned note, so the page shows the stored
                    // values rather than the typed ones.
                    txtDataEmissao.SetTextValue(NotaFiscalPropria.DataEmissao);
                    // The single emission DateTime fills both the date field and the hour field.
                    txtHoraEmissao.SetTextValue(NotaFiscalPropria.DataEmissao, false);

                    txtDataLancamento.SetTextValue(NotaFiscalPropria.DataLancamento);

                    txtDataSaida.SetTextValue(NotaFiscalPropria.DataSaida);
                    txtHoraSaida.SetTextValue(NotaFiscalPropria.HoraSaida, false);

                    this.chkNaoContabilizaEstoque.Checked = NotaFiscalPropria.IsNaoContabilizaEstoque;

                    // Locking happens only after a note was created, so a failed start leaves the
                    // header editable for another try.
                    DisablePrimaryControls();

                    this.txtChave.Focus();
                    this.btnLimparChave.Disabled = false;

                    this.btnInserirDestinatario.Disabled = false;
                    this.EnablePanels(true);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; if the failure came before the assignment
                // above, NotaFiscalPropria keeps its previous value.
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Bloqueia os campos primários de preenchimento.
        /// </summary>
        private void DisablePrimaryControls()
        {
            // Disabling the start button and the model, series and number fields keeps the page
            // tied to the one note just created, while confirmation and import of sale items
            // become available.
            this.btnIniciarNota.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;
            this.btnConfirmar.Disabled = false;

            this.txtImportarVenda.Disabled = false;
            this.btnImportarItensVenda.Disabled = false;
        }

        /// <summary>
        /// Faz todas as validações básicas para a nota.
        /// Returns about the execution and out the params validat.
        /// </summary>
        /// <param name="destinatario">Destinatário validado, caso tenha sido informado</param>
        /// <param name="modelo">Modelo da nota</param>
        /// <param name="serie">Série da nota</param>
        /// <param name="cfop">Cfop da nota.</param>
        public bool ValidarNotaFiscal(out PessoaVO destinatario, out NotaFiscalModeloVO modelo, out string serie, out EfdCfopVO cfop)
        {
            // The manager exists only for the validation lookups and is disposed when the overload
            // returns or throws.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return ValidarNotaFiscal(em, out destinatario, out modelo, out serie, out cfop);
            }
        }

        /// <summary>
        /// Faz todas as validações básicas para a nota.
        /// Returns about the execution and out the params validat.
        /// </summary>
        /// <param name="destinatario">Destinatário validado, caso tenha sido informado</param>
        /// <param name="modelo">Modelo da nota</param>
        /// <param name="serie">Série da nota</param>
        /// <param name="cfop">Cfop da nota.</param>
        public bool ValidarNotaFiscal(IEntityManager em, out PessoaVO destinatario, out NotaFiscalModeloVO modelo, out string serie, out EfdCfopVO cfop)
        {
            // The throwaway instance only serves the lambdas that name which properties the lookup
            // should fill, here Id and Descricao.
            NotaFiscalModeloVO modeloVO = new NotaFiscalModeloVO();
            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>(em, ExpressionList.NewArray(
                () => modeloVO.Id,
                () => modeloVO.Descricao));

            // Checks run in order (model, series, CFOP, regime), and the first one that fails
            // throws, so the user sees one problem at a time.
            if (modelo == null)
                throw new Exception("Selecione um modelo para a nota.");

            // The series is taken from an integer field and formatted as text; an empty result or
            // "0" is rejected, so a series of zero cannot be used.
            serie = FormaterUtils.FormatInteger(txtSerie.GetIntegerValue());
            if (StringUtils.IsEmpty(serie) || serie.Equals("0"))
                throw new Exception("Insira a série da nota.");

            EfdCfopVO cfopVO = new EfdCfopVO();
            // Besides the id and description, the CFOP lookup fills the entry, bonus, return,
            // transfer and out-of-state flags.
            cfop = txtCfop.GetEntity<EfdCfopVO>(em, ExpressionList.NewArray(
                () => cfopVO.Id,
                () => cfopVO.Descricao,
                        () => cfopVO.IsEntrada,
                        () => cfopVO.IsBonificacao,
                        () => cfopVO.IsDevolucao,
                        () => cfopVO.IsTransferencia,
                        () => cfopVO.IsForaUF));

            if (cfop == null)
                throw new Exception("Selecione um CFOP para a nota.");

            var destinatarioVO = new PessoaVO();
            // The recipient has no null check, so a note can be started without one and a null is
            // passed on.
            destinatario = txtDestinatario.GetEntity<PessoaVO>(em, ExpressionList.NewArray(
                () => destinatarioVO.Id,
                () => destinatarioVO.NomeRazao
                ));

            var regimeFiscal = new EfdRegimeFiscalVO();
            // The fiscal regime must be present, but it is only checked and not returned to the
            // caller.
            regimeFiscal = txtRegimeFiscal.GetEntity<EfdRegimeFiscalVO>(em, ExpressionList.NewArray(
                () => regimeFiscal.Id,
                () => regimeFiscal.Descricao
                ));

            if (regimeFiscal == null)
                throw new Exception("Selecione um regime fiscal para a nota.");

            // Every failed check throws, so the method returns only true.
            return true;
        }

        /// <summary>
        /// Passing true enables all five detail panels together and passing false disables them, so
        /// they always share one state.
        /// </summary>
        public void EnablePanels(bool value)
        {
            this.pnlProdutos.Disabled = !value;
            this.pnlTransportadora.Disabled = !value;
            this.pnlFaturamento.Disabled = !value;
            this.pnlFaturamentoDevolucao.Disabled = !value;
            this.pnlEnvio.Disabled = !value;
        }
        #endregion Methods
    }
}
