/*
 * Records a transfer of money between two bank accounts. Page_Load sets up the origin and
 * destination search fields, each limited to active accounts, and on first load sets the date
 * field and its visibility. btnConfirmar_Click checks the inputs, then opens one entity-manager
 * transaction in which it saves an operation record and two movements linked to it: a negative one
 * on the origin account and a positive one on the destination, both with the same amount, date and
 * preference cost center. Any exception in either handler is reported to the user through
 * ShowApplicationError.
 */
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmTransferenciaContaBancariaParaContaBancaria : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Runs on every request, postbacks included, so the search fields and their event
        /// subscriptions are set up again each time; only the block under !IsPostBack is limited to
        /// the first load.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                SetControlsMaxLength();

                // This instance lets the lambdas below name the account entity and its Ativo
                // member, the same expression pattern SetControlsMaxLength uses with
                // GetColumnAttribute.
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO contaBancariaOrigem = new PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO();
                txtContaBancariaOrigem.SetDataColumn(() => contaBancariaOrigem);
                txtContaBancariaOrigem.DefaultTextControl = txtContaBancariaOrigemDescricao;
                txtContaBancariaOrigem.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                // Limits the lookup for this field to accounts whose Ativo value is true.
                txtContaBancariaOrigem.AddPreFilter(() => contaBancariaOrigem.Ativo, true);
                txtContaBancariaOrigem.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancariaOrigem.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Destination gets the same setup as the origin, with its own entity instance and
                // description box.
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO contaBancariaDestino = new PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO();
                txtContaBancariaDestino.SetDataColumn(() => contaBancariaDestino);
                txtContaBancariaDestino.DefaultTextControl = txtContaBancariaDestinoDescricao;
                txtContaBancariaDestino.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancariaDestino.AddPreFilter(() => contaBancariaDestino.Ativo, true);
                txtContaBancariaDestino.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancariaDestino.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl("");

                formPanel.Title = "Transferência de Conta Bancária para Conta Bancária";

                // On first load the date defaults to now. It is made visible only when the user
                // preference allows choosing the transfer date; otherwise nothing here changes its
                // visibility.
                if (!IsPostBack)
                {
                    txtData.SetTextValue(System.DateTime.Now);

                    PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuarioLogado = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                    bool escolherData = PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro.PreferenciaUsuarioFinanceiroBusiness.IsEscolherDataTransferencia(PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page), usuarioLogado);

                    if (escolherData)
                    {
                        txtData.Visible = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is shown as a message and not rethrown, so the page still renders.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Every check runs before the entity manager is created, so invalid input returns an error
        /// without opening a transaction.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO empresa = PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);
                PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuarioLogado = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);

                decimal valor = txtValor.GetDecimalValue();
                // If the date field yields null, the current server time is used as the movement
                // date.
                System.DateTime data = txtData.GetDateTime() ?? System.DateTime.Now;

                // The cost center comes from company preferences; null means none is configured,
                // and that case is rejected below.
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroCentroCustoVO centroCusto = PelnoDex.Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaContaBancariaContaBancaria(empresa);
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO contaBancariaOrigem = txtContaBancariaOrigem.GetEntity<PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO>();
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO contaBancariaDestino = txtContaBancariaDestino.GetEntity<PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO>();

                if (contaBancariaOrigem == null)
                    throw new System.Exception("Conta bancária de origem inválida.");
                if (contaBancariaDestino == null)
                    throw new System.Exception("Conta bancária de destino inválida.");
                if (centroCusto == null)
                    throw new System.Exception("Centro de custo de transferência não cadastrado.");
                // Zero and negative amounts are rejected; a negative amount would reverse the
                // direction of both entries.
                if (valor <= decimal.Zero)
                    throw new System.Exception("O valor deve ser maior que zero.");

                // All saves below share this manager and its single transaction.
                using (Veltatec.Data.Framework.Manager.IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Built from agency and account number of each side plus the formatted
                        // amount, before the observation is added.
                        string descricao = Veltatec.Base.Utils.FormaterUtils.FormatString("Transferência Conta Bancária [{0} / {1}] para Conta Bancária [{2} / {3}] - Valor: {4}", contaBancariaOrigem.Agencia, contaBancariaOrigem.NumeroConta, contaBancariaDestino.Agencia, contaBancariaDestino.NumeroConta, Veltatec.Base.Utils.FormaterUtils.FormatDecimal(valor));

                        // The operation is saved first because both movements are created with a
                        // reference to it.
                        PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO operacao = PelnoDex.Business.Operacoes.Generic.OperacaoBusiness.GerarOperacao(empresa, usuarioLogado, true);
                        operacao.Descricao = descricao;

                        em.Save(operacao);

                        // Strings are immutable, so operacao.Descricao keeps the text without the
                        // observation; only the two movements get the observation appended.
                        descricao = descricao + " " + txtObservacao.Text;

                        // For an amount of 100, the origin gets -100 and the destination +100, so
                        // the two entries sum to zero. Both entries share the operation, cost
                        // center, description and date.
                        PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO debito = PelnoDex.Business.Operacoes.Financeiro.ContaBancaria.ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuarioLogado, operacao, null, contaBancariaOrigem, valor * -1, centroCusto, descricao, null, true, data);
                        PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO credito = PelnoDex.Business.Operacoes.Financeiro.ContaBancaria.ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuarioLogado, operacao, null, contaBancariaDestino, valor, centroCusto, descricao, null, true, data);

                        // Both movements are pointed at the accounts taken from the search fields
                        // before they are saved.
                        debito.ContaBancaria = contaBancariaOrigem;
                        credito.ContaBancaria = contaBancariaDestino;

                        em.Save(debito);
                        em.Save(credito);

                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Transferência realizada com sucesso.", null);
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl(""));

                        // Commit makes the operation and both movements durable together.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure inside the transaction undoes the operation and both
                        // movements. The rethrow sends the error to the outer catch, which shows
                        // its message.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (System.Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets txtValor's max length to the StringMaxSize declared on the movement's Credito
        /// column attribute.
        /// </summary>
        public void SetControlsMaxLength()
        {
            PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO movimentacao = new PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO();
            txtValor.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
        }

        /// <summary>
        /// Hides the inherited Master with a typed cast; if the page's master is not a
        /// WMGenericBase, the getter throws InvalidCastException.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
