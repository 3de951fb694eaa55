using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using Ext.Net;
using PelnoDex.Domain.Enums.Estoque;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.WebUtils.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalConfirmacao : WPGenerica
    {

        #region Properties

        protected CondicionalVO Condicional
        {
            get;
            set;
        }

        protected AtendimentoVO Atendimento
        {
            get;
            set;
        }

        public String TabId { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// This runs on every request, direct events included, because the field bindings and event
        /// handlers are not kept between requests. Only the block under !IsPostBack is limited to
        /// the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The key arrives encrypted in the query string. It is kept in the hidden field so
            // that the later direct events can decrypt it again.
            if (Request.QueryString["PrimaryKey"] != null)
                hiddenAtendimentoPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];

            // This is a throwaway instance used only to name properties in the binding lambdas. It
            // is never saved.
            var fieldMap = new CondicionalVO();

            txtCliente.SetDataColumn(() => fieldMap.Atendimento.Cliente);
            txtCliente.DefaultTextControl = txtClienteDescricao;
            txtCliente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtCliente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtCliente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtVendedor.SetDataColumn(() => fieldMap.Atendimento.Vendedor);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtVendedor.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtVendedor.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCodAtendimento.SetDataColumn(() => fieldMap.Atendimento.Id);

            txtEstado.SetDataColumn(() => fieldMap.Estado);
            txtDataCondicional.SetDataColumn(() => fieldMap.DataCondicional);
            txtDataRetorno.SetDataColumn(() => fieldMap.RetornoCondicional);
            txtDataRetorno.NextComponentFocus = btnConfirmar;

            txtBairro.SetDataColumn(() => fieldMap.Bairro);
            txtBairro.DefaultTextControl = txtBairroDescricao;
            txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            this.txtBairro.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtBairro.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtMunicipio.SetDataColumn(() => fieldMap.Municipio);
            txtMunicipio.DefaultTextControl = txtMunicipioNome;
            txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            this.txtMunicipio.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtMunicipio.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCep.SetDataColumn(() => fieldMap.Cep);
            // The trigger on the postal code field runs BtnCep_Click, which sends the typed value
            // as the "Value" parameter. The trigger is hidden, so the lookup is not shown as a
            // button.
            this.txtCep.Triggers.Add(new FieldTrigger { IconCls = "css-class-icon-web" });
            this.txtCep.DirectEvents.TriggerClick.ExtraParams.Add(new Parameter("Value", string.Format("{0}.getValue()", this.txtCep.ClientID), Ext.Net.ParameterMode.Raw));
            this.txtCep.DirectEvents.TriggerClick.Event += BtnCep_Click;
            this.txtCep.HideTrigger = true;

            // These fields come from the service record and are for display only. The user edits
            // only the return date and the delivery address fields.
            this.txtCliente.Disabled = true;
            this.txtVendedor.Disabled = true;
            this.txtCodAtendimento.Disabled = true;
            this.txtEstado.Disabled = true;
            this.txtDataCondicional.Disabled = true;
            // The confirm dialog calls btnConfirmar_Click with the user's answer, so a "No" still
            // reaches the server as false.
            this.btnConfirmar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente confirmar a Condicional?", btnConfirmar_Click);

            // The item grid shows only this service's pending items. Its filters are added in
            // gridAtendimento_PrepareGridFilters.
            gridProdutos.PrepareGrid += this.gridAtendimento_FrmLoad;
            gridProdutos.HiddenPreFilters = this.gridAtendimentoHiddenPreFilters;
            gridProdutos.PrepareGridFilters += this.gridAtendimento_PrepareGridFilters;

            TabId = Request.QueryString["TabId"];

            if (!IsPostBack)
            {
                tabPanel.ActiveIndex = 0;
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                txtDataRetorno.Focus();

                // With no key the form stays empty. Confirming still runs, but it skips the save.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey.StatelessValue)))
                    IniciarCondicional();
            }
        }

        /// <summary>
        /// Loads the service record for the first render and fills the form. It also fills the
        /// delivery address and phone from the customer's records marked as default. The
        /// Condicional built here exists only for this request. Confirmation builds and saves its
        /// own record.
        /// </summary>
        private void IniciarCondicional()
        {
            var fieldMap = new AtendimentoVO();

            this.Atendimento =
               EntityUtils.GetEntityByCriteria<AtendimentoVO>(fieldMap,
                   ExpressionList.New(() => fieldMap.Id,
                                      () => fieldMap.Empresa.Id,
                                      () => fieldMap.Cliente.Id,
                                      () => fieldMap.Cliente.Pessoa.Id,
                                      () => fieldMap.Cliente.Pessoa.NomeRazao,
                                      () => fieldMap.Vendedor.Id,
                                      () => fieldMap.Vendedor.PessoaFisica.Pessoa.NomeRazao),
                   DetachedCriteria.NewFromKeys(fieldMap, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey.StatelessValue))));

            // If the key matches no record, the page renders with every field empty.
            if (this.Atendimento != null)
            {
                Condicional = new CondicionalVO();
                Condicional.Empresa = this.Atendimento.Empresa;
                Condicional.Operacao = OperacaoBusiness.GerarOperacao(this.Atendimento.Empresa, PageUtils.GetUsuarioLogado(Page), true);
                Condicional.Atendimento = this.Atendimento;
                Condicional.Estado = CondicionalEstadoEnum.Pendente;

                txtCliente.SetTextValue(this.Atendimento.Cliente);
                txtVendedor.SetTextValue(this.Atendimento.Vendedor);
                txtCodAtendimento.SetTextValue(this.Atendimento.Id, false);
                txtEstado.SetTextValue(Veltatec.Base.Utils.EnumUtils.Description(CondicionalEstadoEnum.Pendente), false);
                // The hand-over date is always today. ValidaCondicional checks the return date
                // against this field.
                txtDataCondicional.SetTextValue(DateTime.Now.Date);
                //------------------------------------------------------
                //Dá Preenchimento dos campos de endereço do cliente
                //------------------------------------------------------
                PelnoDex.Domain.Entities.Cadastro.Pessoa.PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
                PessoaEnderecoVO endereco =
                    EntityUtils.GetEntityByCriteria<PessoaEnderecoVO>(pessoaEnderecoVO,
                                             ExpressionList.New(() => pessoaEnderecoVO.Id, () => pessoaEnderecoVO.Descricao, () => pessoaEnderecoVO.Cep, () => pessoaEnderecoVO.Numero, () => pessoaEnderecoVO.Complemento, () => pessoaEnderecoVO.Municipio.Id, () => pessoaEnderecoVO.Municipio.Nome, () => pessoaEnderecoVO.Bairro.Id, () => pessoaEnderecoVO.Bairro.Nome),
                                             DetachedCriteria.New(() => pessoaEnderecoVO.Pessoa.Id == this.Atendimento.Cliente.Pessoa.Id,
                                                                  () => pessoaEnderecoVO.Padrao));
                // If the customer has no default address, the address fields stay blank for the
                // user to fill in.
                if (endereco != null)
                {
                    txtCep.SetTextValue(endereco.Cep);
                    txtEndereco.SetTextValue(endereco.Descricao, false);
                    txtNumero.SetTextValue(endereco.Numero, false);
                    txtComplemento.SetTextValue(endereco.Complemento, false);
                    txtBairro.SearchEntity<BairroVO>(endereco.Bairro);
                    txtMunicipio.SearchEntityWithoutSearch<MunicipioVO>(endereco.Municipio);
                }

                //------------------------------------------------------
                //Dá Preenchimento campos de telefone do cliente
                //------------------------------------------------------
                PelnoDex.Domain.Entities.Cadastro.Pessoa.PessoaFoneVO pessoaTelefoneVO = new PessoaFoneVO();
                PessoaFoneVO telefone =
                    EntityUtils.GetEntityByCriteria<PessoaFoneVO>(pessoaTelefoneVO,
                                             ExpressionList.New(() => pessoaTelefoneVO.Id, () => pessoaTelefoneVO.Fone),
                                             DetachedCriteria.New(() => pessoaTelefoneVO.Pessoa.Id == this.Atendimento.Cliente.Pessoa.Id,
                                                                  () => pessoaTelefoneVO.Padrao));
                // If there is no default phone, the phone field stays blank.
                if (telefone != null)
                {
                    txtFone.SetTextValue(telefone.Fone, false);
                }
            }
        }

        /// <summary>
        /// Fills the street from the postal code lookup, using digits only, so "12345-678" is sent
        /// as "12345678". Number, district and city are not changed here. Any lookup failure is
        /// shown as a notification and puts the focus back on the postal code.
        /// </summary>
        private void BtnCep_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string cep = StringUtils.OnlyNumericChars(txtCep.Text);
                var buscaCep = CepUtils.ConsultarCep(cep);
                string endereco = StringUtils.RemoveSpecials(buscaCep.Logradouro).Trim(); ;
                txtEndereco.SetTextValue(endereco,false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(new PelnoDex.Web.UI.Validation.ValidationNotification() { Message = ex.Message });
                this.txtCep.Focus();
            }
        }

        /// <summary>
        /// This is a direct method called from the client confirm dialog. The client sees a mask
        /// while it runs. Any exception ends as a message box, so stock is not recalculated after a
        /// failed save.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void btnConfirmar_Click(bool value)
        {
            try
            {
                // false means the user answered "No", so nothing is saved.
                if (!value)
                    return;

                CondicionalVO condicional = new CondicionalVO();

                if (Request.QueryString["PrimaryKey"] != null)
                {
                    hiddenAtendimentoPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
                    condicional = ConfirmarCondicional();
                }

                ControlUtils.ShowMessageBox("Condicional realizado com sucesso.");
                // The slip tab opens in the parent page, which hosts this form. The "parent."
                // prefix is added only once, so "x" and "parent.x" both become "parent.x".
                string tabId = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
                // Printing happens after the commit, so the slip shows the saved record and its
                // Id.
                CondicionalReportUtils.PrintCondicionalSaidaTab(Page, tabId, condicional);

                var itemFieldMap = new AtendimentoItemVO();
                // This reads every item of the service, not only the pending ones the grid shows.
                // Only the package ids are loaded.
                IList<AtendimentoItemVO> itens =
                    EntityUtils.GetAll<AtendimentoItemVO>(itemFieldMap,
                        ExpressionList.New(() => itemFieldMap.ProdutoEmbalagem.Id),
                        DetachedCriteria.New(() => itemFieldMap.Atendimento.Id == this.Atendimento.Id,
                                             () => itemFieldMap.Atendimento.Empresa.Id == this.Atendimento.Empresa.Id));

                // Stock is recalculated after the hand-over is saved, keyed by the new record's Id
                // and date. It covers both the exit and the return operation types and each
                // package once, so two lines of the same package count once.
                EstoqueBusiness.ExecuteProcedureCalcularEstoque(this.Atendimento.Empresa,
                                                                condicional.Id,
                                                                itens.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                                                                new[] { TipoOperacaoEstoqueEnum.CondicionalSaida, TipoOperacaoEstoqueEnum.CondicionalEntrada },
                                                                (EfdCfopVO)null,
                                                                condicional.DataCondicional,
                                                                null);

                // Closes this window, as the cancel button does.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Saves the hand-over record and moves the service to the Condicional state, all in one
        /// transaction. Returns the saved record.
        /// </summary>
        private CondicionalVO ConfirmarCondicional()
        {
            var fieldMap = new AtendimentoVO();

            // Page properties do not survive between requests, so on the confirm call the service
            // record is loaded again from the hidden key. Only the Id and company are needed here.
            if (this.Atendimento == null)
                this.Atendimento =
                    EntityUtils.GetEntityByCriteria<AtendimentoVO>(fieldMap,
                        ExpressionList.New(() => fieldMap.Id,
                                           () => fieldMap.Empresa.Id),
                        DetachedCriteria.NewFromKeys(fieldMap, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey.StatelessValue))));

            if (this.Atendimento == null)
                throw new Exception("Impossível carregar Atendimento.");

            // Validation runs before anything is built or saved, so an invalid return date leaves
            // no trace.
            ValidaCondicional();

            CondicionalVO condicional = new CondicionalVO();
            condicional.Empresa = this.Atendimento.Empresa;
            condicional.Operacao = OperacaoBusiness.GerarOperacao(this.Atendimento.Empresa, PageUtils.GetUsuarioLogado(Page), true);
            condicional.Operacao.Descricao = "Operação de Atendimento Condicional";
            condicional.Atendimento = this.Atendimento;
            condicional.Estado = CondicionalEstadoEnum.Pendente;
            // Date and time come from the server clock at confirmation, not from the date shown on
            // the form.
            condicional.DataCondicional = DateTime.Now.Date;
            condicional.HoraCondicional = DateTime.Now.TimeOfDay;
            condicional.RetornoCondicional = txtDataRetorno.Text.ToDateTime();
            condicional.Cep = txtCep.Text;
            condicional.Endereco = txtEndereco.Text;
            condicional.Numero = txtNumero.Text;
            condicional.Complemento = txtComplemento.Text;
            condicional.Bairro = txtBairro.GetEntity<BairroVO>();
            condicional.Municipio = txtMunicipio.GetEntity<MunicipioVO>();
            condicional.Fone = txtFone.Text;

            using (var mg = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    mg.BeginTransaction();
                    // The operation is saved before the record that refers to it.
                    mg.Save(condicional.Operacao);
                    mg.Save(condicional);

                    //------------------------------------
                    //Muda Estado
                    //------------------------------------

                    this.Atendimento.MakeLoaded();
                    this.Atendimento.Estado = AtendimentoEstadoEnum.Condicional;
                    mg.Save(this.Atendimento, () => fieldMap.Estado);
                    mg.CommitTransaction();
                }
                catch
                {
                    mg.RollbackTransaction();
                    throw new Exception("Erro ao salvar Condicional");
                }
            }

            return condicional;
        }

        /// <summary>
        /// The return date may equal the hand-over date. Only an earlier date is rejected, so a
        /// return on the same day passes.
        /// </summary>
        private void ValidaCondicional()
        {
            if (txtDataRetorno.Text.ToDateTime() < txtDataCondicional.Text.ToDateTime())
            {
                throw new Exception("Data Retorno Inválida.");
            }
        }

        /// <summary>
        /// Builds the grid filters. These can run on a request where IniciarCondicional did not, so
        /// the service record is loaded here if it is missing.
        /// </summary>
        private void gridAtendimento_PrepareGridFilters()
        {
            var fieldMap = new AtendimentoItemVO();

            if (this.Atendimento == null)
            {
                var fieldMapEntregaVO = new AtendimentoVO();
                this.Atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(fieldMapEntregaVO,
                                                                                   ExpressionList.New(() => fieldMapEntregaVO.Id,
                                                                                                      () => fieldMapEntregaVO.Empresa.Id),
                                                                                   DetachedCriteria.NewFromKeys(fieldMapEntregaVO, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenAtendimentoPrimaryKey.StatelessValue))));
            }

            gridProdutos.AddPreFilter(() => fieldMap.Atendimento.Id, this.Atendimento.Id);
            gridProdutos.AddPreFilter(() => fieldMap.Atendimento.Empresa.Id, this.Atendimento.Empresa.Id);
            // Items already handled in another state are left out of the list.
            gridProdutos.AddPreFilter(() => fieldMap.Estado, AtendimentoItemEstadoEnum.Valido);
        }

        /// <summary>
        /// Defines the item grid columns and turns on auto-load with paging.
        /// </summary>
        private void gridAtendimento_FrmLoad(ConsultaEventArgs args)
        {
            AtendimentoItemVO fieldMap = new AtendimentoItemVO();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.ProdutoEmbalagem.Ean,
                                                    new ColumnMetaData
                                                    {
                                                        Alignment = Ext.Net.Alignment.Left,
                                                        Header = "Ean",
                                                        Width = 100,
                                                        Renderer = new IntegerRenderer()
                                                    });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.ProdutoEmbalagem.Produto.Descricao,
                                                    new ColumnMetaData
                                                    {
                                                        Header = "Descrição",
                                                        Width = 400,
                                                    });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.Estado,
                                                    new ColumnMetaData
                                                    {
                                                        Sortable = true,
                                                        Header = "Estado",
                                                        Width = 100,
                                                        Renderer = new EnumRenderer()
                                                    });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.ValorUnitarioBruto,
                                                  new ColumnMetaData
                                                  {
                                                      Sortable = true,
                                                      Header = "Valor Un.",
                                                      Width = 100,
                                                      Renderer = new DoubleRenderer(),
                                                      Alignment = Ext.Net.Alignment.Left
                                                  });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.Quantidade,
                                                    new ColumnMetaData
                                                    {
                                                        Sortable = true,
                                                        Header = "Qtde Total",
                                                        Width = 100,
                                                        Renderer = new DoubleRenderer(),
                                                        Alignment = Ext.Net.Alignment.Left
                                                    });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.DescontoProdutoValor,
                                                    new ColumnMetaData
                                                    {
                                                        Sortable = true,
                                                        Header = "Desconto (R$)",
                                                        Width = 100,
                                                        Renderer = new DoubleRenderer(),
                                                        Alignment = Ext.Net.Alignment.Left
                                                    });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.DescontoValor,
                                                    new ColumnMetaData
                                                    {
                                                        Sortable = true,
                                                        Header = "Desc. Final (R$)",
                                                        Width = 100,
                                                        Renderer = new DoubleRenderer(),
                                                        Alignment = Ext.Net.Alignment.Left
                                                    });

            args.GridPanel.SearchConfig.AddColumn(() => fieldMap.ValorTotalLiquido,
                                                    new ColumnMetaData
                                                    {
                                                        Sortable = true,
                                                        Header = "Pr. Total",
                                                        Width = 100,
                                                        Renderer = new DoubleRenderer(),
                                                        Alignment = Ext.Net.Alignment.Left
                                                    });

            args.GridPanel.SearchConfig.EntityInstance = fieldMap;
            args.GridPanel.EntityType = fieldMap.GetType();
        }
        #endregion
    }
}
