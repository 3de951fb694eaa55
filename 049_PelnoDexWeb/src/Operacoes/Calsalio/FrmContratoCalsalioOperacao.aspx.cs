/*
 * Builds a page that creates a contract for a client, or adds a new version to an existing one. On
 * each request, Page_Load makes one checkbox per module from Repository.Modulos. On the first
 * request with the "Contrato" parameter, it fills the client, serial, due date and checked modules
 * from the contract's latest valid addition record. Confirming validates the input, then in one
 * transaction loads or creates the contract and always saves a new addition record. That record's
 * ContratoKey holds an encrypted, serialized schema Contrato, which is the value Page_Load
 * decrypts to restore the checkboxes.
 */
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Core;
using PelnoDex.Core.Schema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Calsalio;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmContratoCalsalioOperacao : WPGenerica
    {
        #region Constants

        /// <summary>
        /// Name of the query-string parameter whose value, after EncryptUtils.Decrypt, gives the
        /// contract's keys. When it is present, the page works in edit mode instead of creating a
        /// new contract.
        /// </summary>
        public const string CONTRATO_PRIMARY_KEY_PARAM = "Contrato";

        #endregion

        #region Private Members

        /// <summary>
        /// Maps each module key to its generated checkbox. The key is also the checkbox ID.
        /// Page_Load rebuilds it on each request, and BtnConfirmar_Click reads it to find the
        /// checked modules.
        /// </summary>
        private IDictionary<string, Checkbox> componentDict;

        #endregion

        #region Events
        /// <summary>
        /// The field wiring and checkbox generation sit outside the IsPostBack check, because
        /// dynamically added controls and handlers must exist on every request. Otherwise their
        /// posted state and the confirm event are lost. Existing values are loaded only on the
        /// first request, so they do not overwrite what the user changed.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Formatação dos campos
                // BEGIN
                ClienteVW cliente = new ClienteVW();
                // Binds the search field to ClienteVW, shows the chosen client's text in
                // txtClienteDescricao, and sets the lookup page that the trigger click and
                // special-key handlers open.
                txtCliente.SetDataColumn(() => cliente);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";

                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // END

                btnConfirmar.DirectClick += BtnConfirmar_Click;

                // Modules flagged IsRestritoCalsalio or IsHidden get no checkbox. Ordering by Id
                // keeps the panel layout the same between requests.
                componentDict = new Dictionary<string, Checkbox>();

                // Gera os componentes em "pnlModulos" de acordo com os módulos disponíveis
                foreach (var pair in Repository.Modulos
                    .Where(pair => !pair.Value.IsRestritoCalsalio && !pair.Value.IsHidden)
                    .OrderBy(pair => pair.Value.Id))
                {
                    var f = new PCheckBox();
                    // Using the module key as the ID is what lets BtnConfirmar_Click check the ID
                    // against Repository.Modulos and store it in the contract.
                    f.ID = Convert.ToString(pair.Key);
                    f.BoxLabel = pair.Value.Descricao;
                    f.Width = System.Web.UI.WebControls.Unit.Pixel(260);

                    componentDict.Add(pair.Key, f);
                    pnlModulos.Items.Add(f);
                }

                if (!IsPostBack)
                {
                    txtHardDriveSerial.Focus();
                    btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl();
                    // Editable by default. It is locked again below when an existing contract is
                    // opened, so new addition records stay on that contract's client.
                    txtCliente.Disabled = false;

                    #region Processamento da Exibição do Contrato
                    if (Request.QueryString[CONTRATO_PRIMARY_KEY_PARAM] != null)
                    {
                        txtCliente.Disabled = true;

                        // Decripta a PK
                        string contratoKey = EncryptUtils.Decrypt(Request.QueryString[CONTRATO_PRIMARY_KEY_PARAM]);

                        // Busca o Contrato
                        var contratoCalsalioVO = new ContratoCalsalioVO();
                        // Fetches only the listed columns of the contract whose keys come from the
                        // decrypted parameter. The client's Id and NomeRazao are enough to show it
                        // in txtCliente.
                        contratoCalsalioVO = EntityUtils.GetEntityByCriteria<ContratoCalsalioVO>(contratoCalsalioVO,
                            Veltatec.Data.Framework.Criteria.ExpressionList.New(
                                () => contratoCalsalioVO.Id,
                                () => contratoCalsalioVO.Operacao.Id,
                                () => contratoCalsalioVO.Operacao.Empresa.Id,
                                () => contratoCalsalioVO.Cliente.Id,
                                () => contratoCalsalioVO.Cliente.Pessoa.NomeRazao),
                            Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys<ContratoCalsalioVO>(contratoCalsalioVO, contratoKey)
                        );

                        // Mostra o cliente
                        txtCliente.SearchEntity<ClienteVW>(contratoCalsalioVO.Cliente);

                        // The latest valid addition record holds the current state of the
                        // contract. If there is none, the exception reaches the catch below, which
                        // shows the message and closes the window.
                        var contratoAdicaoCalsalioVO = ContratoCalsalioBusiness.GetContratoAdicaoValido(contratoCalsalioVO);
                        if (contratoAdicaoCalsalioVO == null) throw new InvalidOperationException(string.Format("Contrato [{0}] não está lançado corretamente.", contratoCalsalioVO.Id));

                        // Exibe os campos do último contrato valido
                        txtHardDriveSerial.SetTextValue(contratoAdicaoCalsalioVO.HardDriveSerial);
                        txtVencimentoMensalidade.SetTextValue(contratoAdicaoCalsalioVO.DataVencimentoMensalidade);
                        
                        // Reverses what BtnConfirmar_Click stores: decrypt, then deserialize into
                        // the schema Contrato. Stored modules that now have no checkbox, such as
                        // restricted, hidden or removed ones, are skipped by the ContainsKey
                        // check.
                        string contratoPlainText = Veltatec.Base.Utils.EncryptUtils.Decrypt(contratoAdicaoCalsalioVO.ContratoKey);
                        PelnoDex.Core.Schema.Contrato contrato = PelnoDex.Core.Schema.Contrato.Deserialize(contratoPlainText);
                        foreach (string mod in contrato.Modulos.Select(m => m.Value))
                        {
                            if (componentDict.ContainsKey(mod))
                            {
                                componentDict[mod].Checked = true;
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading shows the message and destroys the parent control,
                // which closes the form instead of leaving it half-filled.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl());
            }
        }

        /// <summary>
        /// Each validation failure throws InvalidOperationException, which the outer catch shows
        /// while the window stays open. The window closes only after a successful commit.
        /// </summary>
        protected void BtnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // Decripta a PK
                string contratoKey = null;
                // Decoded the same way as in Page_Load. A non-empty key makes the new addition
                // attach to that contract; otherwise a new contract is created.
                if (Request.QueryString[CONTRATO_PRIMARY_KEY_PARAM] != null)
                    contratoKey = EncryptUtils.Decrypt(Request.QueryString[CONTRATO_PRIMARY_KEY_PARAM]);

                if (!txtVencimentoMensalidade.GetDateTime().HasValue)
                {
                    txtVencimentoMensalidade.Focus();
                    throw new InvalidOperationException("É necessário preencher data de vencimento da mensalidade.");
                }

                DateTime vencimentoMensalidade = txtVencimentoMensalidade.GetDateTime().ToDateTime().Date;
                // Only days 1 to 28 are accepted, and every month, February included, has those
                // days. For example, a date on the 30th is rejected, while the 15th passes. The
                // time part has already been dropped by .Date.
                if (vencimentoMensalidade.Day < 1 || vencimentoMensalidade.Day > 28)
                {
                    txtVencimentoMensalidade.Focus();
                    throw new InvalidOperationException("A data de vencimento da mensalidade deve estar entre os dias 1 e 28.");
                }

                // Recupera dados do Cliente
                ClienteVW cliente = new ClienteVW();
                // Fetches exactly the columns that are later copied into cTemp. A null result
                // means no client is selected in the field.
                cliente = txtCliente.GetEntity<ClienteVW>(Veltatec.Data.Framework.Criteria.ExpressionList.New(
                            () => cliente.Id,
                            () => cliente.Pessoa.Id,
                            () => cliente.Pessoa.CpfCnpj,
                            () => cliente.Pessoa.NomeRazao,
                            () => cliente.Pessoa.ApelidoFantasia,
                            () => cliente.Pessoa.RgIe,
                            () => cliente.Endereco.Cep,
                            () => cliente.Endereco.Descricao,
                            () => cliente.Endereco.Complemento,
                            () => cliente.Endereco.Numero,
                            () => cliente.Endereco.Municipio.Id,
                            () => cliente.Endereco.Bairro.Nome,
                            () => cliente.Fone.Fone,
                            () => cliente.Email.Email));

                if (cliente == null)
                {
                    txtCliente.Focus();
                    throw new InvalidOperationException("É necessário selecionar um cliente.");
                }

                // These checks run before any write, so the later reads of Endereco, Bairro,
                // Municipio and Fone while building cTemp are guarded by an error message the user
                // can understand.
                if (cliente.Endereco == null) throw new InvalidOperationException("Cliente sem endereço padrão cadastrado.");
                if (cliente.Endereco.Bairro == null) throw new InvalidOperationException("Cliente sem bairro padrão cadastrado.");
                if (cliente.Endereco.Municipio == null) throw new InvalidOperationException("Cliente sem município padrão cadastrado.");
                if (cliente.Fone == null) throw new InvalidOperationException("Cliente sem telefone padrão cadastrado.");

                // One entity manager and transaction cover the operation, contract and addition
                // writes. Any exception rolls back and rethrows to the outer catch, so none of
                // these rows are kept.
                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(type: typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        
                        // Adiciona o contrato base, caso for um novo contrato
                        var contratoCalsalio = new ContratoCalsalioVO();
                        if (!string.IsNullOrEmpty(contratoKey))
                        {
                            // In edit mode the contract is reloaded through em, inside the
                            // transaction. The duplicate check then receives that contract as well
                            // as the client.
                            contratoCalsalio = EntityUtils.GetEntityByCriteria<ContratoCalsalioVO>(em, contratoCalsalio,
                                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                                    () => contratoCalsalio.Id,
                                    () => contratoCalsalio.Operacao.Id,
                                    () => contratoCalsalio.Operacao.Empresa.Id,
                                    () => contratoCalsalio.Cliente.Id),
                                Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys<ContratoCalsalioVO>(contratoCalsalio, contratoKey)
                            );

                            ContratoCalsalioBusiness.ChecarDuplicidadeContratoPorCliente(em, cliente, contratoCalsalio);
                        }
                        else
                        {
                            // In new mode the duplicate check gets only the client. The operation
                            // is generated for the logged company and user and saved first, then
                            // the contract that references it.
                            ContratoCalsalioBusiness.ChecarDuplicidadeContratoPorCliente(em, cliente);
                            contratoCalsalio.Empresa = empresaLogada;
                            contratoCalsalio.Operacao = OperacaoBusiness.GerarOperacao(empresaLogada, usuarioLogado, true);
                            contratoCalsalio.Operacao.Descricao = "Contrato Calsalio";
                            contratoCalsalio.Data = DateTime.Now;
                            contratoCalsalio.DataAdesao = DateTime.Now;
                            contratoCalsalio.Cliente = cliente;
                            contratoCalsalio.Usuario = usuarioLogado;

                            em.Save(contratoCalsalio.Operacao);
                            em.Save(contratoCalsalio);
                        }

                        // Adiciona o contrato aditivo, ou seja, sempre vai ser um novo contrato para que fique salvo o histórico das alterações
                        var contratoAdicaoCalsalioVO = new ContratoAdicaoCalsalioVO();
                        // The addition record reuses the contract's operation. Every confirmation
                        // inserts a new record rather than updating one, so earlier versions
                        // remain.
                        contratoAdicaoCalsalioVO.Contrato = contratoCalsalio;
                        contratoAdicaoCalsalioVO.Operacao = contratoCalsalio.Operacao;
                        contratoAdicaoCalsalioVO.Data = DateTime.Now;
                        contratoAdicaoCalsalioVO.Usuario = usuarioLogado;
                        
                        contratoAdicaoCalsalioVO.ContratoKey = string.Empty;
                        contratoAdicaoCalsalioVO.DataVencimentoMensalidade = vencimentoMensalidade;
                        // Only the digits of the typed serial are kept. For example, "AB-12 34"
                        // becomes "1234".
                        contratoAdicaoCalsalioVO.HardDriveSerial = StringUtils.OnlyNumericChars(txtHardDriveSerial.Text);
                        contratoAdicaoCalsalioVO.IsAssinado = false;
                        contratoAdicaoCalsalioVO.IsEnviado = false;

                        // Ergonet - Nov/2024: Veltatec - [Operação - Contrato Calsalio - Verificar erro ao gravar o contrato. Isso pode ser devido à data de vencimento, que estava maior que o mês atual
                        // BEGIN
                        Contrato cTemp = new Contrato();
                        // The schema object is built after the contract has been loaded, or passed
                        // to em.Save in new mode, and it takes its Id and DataAdesao from that
                        // contract.
                        cTemp.ContratoId = contratoCalsalio.Id.ToInteger();
                        cTemp.DataAdesao = contratoCalsalio.DataAdesao;
                        // Only the day is stored. For example, a due date of the 15th gives
                        // DiaVencimento 15.
                        cTemp.DiaVencimento = contratoAdicaoCalsalioVO.DataVencimentoMensalidade.Day;
                        cTemp.HdSerialNumber = contratoAdicaoCalsalioVO.HardDriveSerial;
                        cTemp.Empresa = new ContratoEmpresa();
                        cTemp.Empresa.Cnpj = cliente.Pessoa.CpfCnpj;
                        cTemp.Empresa.NomeRazao = cliente.Pessoa.NomeRazao;
                        cTemp.Empresa.ApelidoFantasia = cliente.Pessoa.ApelidoFantasia;
                        cTemp.Empresa.RgIe = cliente.Pessoa.RgIe;
                        cTemp.Empresa.Endereco = new ContratoEmpresaEndereco();
                        cTemp.Empresa.Endereco.CEP = cliente.Endereco.Cep;
                        cTemp.Empresa.Endereco.Descricao = cliente.Endereco.Descricao;
                        cTemp.Empresa.Endereco.Complemento = cliente.Endereco.Complemento;
                        cTemp.Empresa.Endereco.Numero = cliente.Endereco.Numero;
                        cTemp.Empresa.Endereco.MunicipioId = cliente.Endereco.Municipio.Id.ToDouble();
                        cTemp.Empresa.Endereco.Bairro = cliente.Endereco.Bairro.Nome;
                        cTemp.Empresa.Fone = cliente.Fone.Fone;
                        // END

                        List<ContratoModulosModulo> modulos = new List<ContratoModulosModulo>();
                        // Collects the checked boxes whose ID is still a key in
                        // Repository.Modulos. If none is checked, cTemp.Modulos is an empty list.
                        foreach (Checkbox c in componentDict.Select(kvp => kvp.Value))
                        {
                            if (c.Checked)
                            {
                                if (Repository.Modulos.ContainsKey(c.ID))
                                {
                                    modulos.Add(new ContratoModulosModulo() { Value = c.ID });
                                }
                            }
                        }

                        cTemp.Modulos = modulos;
                        // The serialized schema is encrypted and stored. Page_Load later decrypts
                        // and deserializes this value to restore the form.
                        contratoAdicaoCalsalioVO.ContratoKey = EncryptUtils.Encrypt(cTemp.Serialize());

                        em.Save(contratoAdicaoCalsalioVO);
                        // Commits only after the addition record is saved. The operation and
                        // contract saved earlier in new mode are committed together with it.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Reached only after a successful commit. It closes the window the same way the
                // back button does.
                ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

       #endregion

        /// <summary>
        /// Casts base.Master to WMGenericDefault, so the page expects that master page type.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
    }
}
