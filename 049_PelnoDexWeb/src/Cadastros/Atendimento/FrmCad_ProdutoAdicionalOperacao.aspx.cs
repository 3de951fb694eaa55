/*
 * Provides the edit form for a ProdutoAdicionalVO record hosted inside a WMCadastroOperacao master
 * page. Page_Load subscribes to the master's form-load and field-validation events and hands the
 * master a callback for fetching the entity by primary key. The load handler binds each control to
 * an entity property and wires the two lookup fields to their search pages. The validation handler
 * reads the checkboxes and lookups and throws an exception with a user message on the first rule
 * that fails. The entity callback keeps the loaded record in a private property so later calls
 * reuse it instead of querying again.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_ProdutoAdicionalOperacao : WPGenerica
    {
        /// <summary>
        /// Starts null; Master_GetCustomEntity fills it, and once its IsLoaded is true that same
        /// instance is returned on every later call.
        /// </summary>
        private ProdutoAdicionalVO ProdutoAdicional { get; set; }

        public const string COMMAND_EXCLUIR = "excluir";

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Runs the base page's load logic before this page attaches its own handlers to the
            // master.
            base.Page_Load(sender, e);

            // define os controles de propriedades da entidade que é carregada nessa aba
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnValidateFormFields += new PelnoDex.Web.Delegates.ValidateFormFieldsEventHandler(Master_OnValidateFormFields);

            // Assigned with = rather than subscribed with +=, so this page's callback replaces any
            // earlier one; the master calls it with a primary key to get the entity.
            Master.GetCustomEntity = Master_GetCustomEntity;
        }

      

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The instance is only referenced inside the lambdas, each of which names the entity
            // property a control is bound to.
            var produtoAdicionalVO = new ProdutoAdicionalVO();
            this.txtCodigo.SetDataColumn(() => produtoAdicionalVO.Id);
            this.txtDescricao.SetDataColumn(() => produtoAdicionalVO.Descricao);
            this.chkIsInativo.SetDataColumn(() => produtoAdicionalVO.IsInativo);
            this.txtQtdeEmbalagem.SetDataColumn(() => produtoAdicionalVO.QtdeEmbalagem);
            this.chkIsAdicional.SetDataColumn(() => produtoAdicionalVO.IsAdicional);
            this.txtPrecoAdicional.SetDataColumn(() => produtoAdicionalVO.PrecoAdicional);
            this.chkIsAceitaMultiplosAdicionais.SetDataColumn(() => produtoAdicionalVO.IsAceitaMultiplosAdicionais);
            this.chkIsRemovedor.SetDataColumn(() => produtoAdicionalVO.IsRemovedor);
            this.txtDescontoRemovedor.SetDataColumn(() => produtoAdicionalVO.DescontoRemovedor);
            this.chkIsAceitaMultiplosRemovedores.SetDataColumn(() => produtoAdicionalVO.IsAceitaMultiplosRemovedores);
            this.chkIsModificador.SetDataColumn(() => produtoAdicionalVO.IsModificador);
            this.txtPrecoModificador.SetDataColumn(() => produtoAdicionalVO.PrecoModificador);
            
            // Like produtoAdicionalVO above, this instance only appears inside lambdas that name
            // the packaging lookup's key and display columns.
            var produtoEmbalagemVO = new ProdutoEmbalagemVO();
            this.txtProdutoEmbalagemBase.SetDataColumn(() => produtoAdicionalVO.ProdutoEmbalagemBase);
            this.txtProdutoEmbalagemBase.DefaultTextControl = this.txtProdutoEmbalagemBaseDescricao;
            // The lookup gets two key expressions, Id and Ean, and a separate list of Id and
            // Descricao for its search columns.
            this.txtProdutoEmbalagemBase.UniqueKeyExpressionList = ExpressionList.NewList(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.Ean);
            this.txtProdutoEmbalagemBase.ExpressionList = ExpressionList.New(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.Descricao);
            this.txtProdutoEmbalagemBase.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            // Trigger clicks and special keys go to the shared handlers in UserControlsExtension,
            // the same pair the category lookup uses below.
            this.txtProdutoEmbalagemBase.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProdutoEmbalagemBase.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // Unlike the packaging lookup, this one sets no key or column expression lists, and
            // its ConsultaUrl points at the category registration page.
            this.txtCategoriaModificador.SetDataColumn(() => produtoAdicionalVO.ProdutoAdicionalCategoriaModificador);
            this.txtCategoriaModificador.DefaultTextControl = this.txtCategoriaModificadorDescricao;
            this.txtCategoriaModificador.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicionalCategoria.aspx";
            this.txtCategoriaModificador.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtCategoriaModificador.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            //Validar se está preenchido pelo menos um tipo, Adicional, Removedor ou Modificador
            var isAdicional = this.chkIsAdicional.Checked;
            var isRemovedor = this.chkIsRemovedor.Checked;
            var isModificador = this.chkIsModificador.Checked;

            // At least one type flag is required: with all three unchecked the save stops here,
            // and with any one checked this rule passes.
            if (!isAdicional && !isRemovedor && !isModificador)
            {
                throw new Exception("É necessário ativar pelo menos uma opção sendo Adicional, Removedor ou Modificador.");
            }

            //Verificar se o codigo está vazio, selecionando a ep
            var produtoEmbalagemBase = new ProdutoEmbalagemVO();
            // Only the Id is requested; the checks below treat a null result as no packaging
            // selected.
            produtoEmbalagemBase = this.txtProdutoEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(ExpressionList.NewArray(() => produtoEmbalagemBase.Id));
            
            var qtdeEmbalagem = this.txtQtdeEmbalagem.GetDecimalValue();

            // Example: packaging selected and quantity 0 makes the save fail, while a quantity of
            // 2 passes; with no packaging selected the quantity is not checked.
            if (produtoEmbalagemBase != null && qtdeEmbalagem <= 0)
            {
                // Focus is set before throwing so the field in error is active when the message is
                // shown.
                this.txtQtdeEmbalagem.Focus();

                throw new Exception("A Qtd. Embalagem deve ser maior que zero se a Embalagem estiver preenchida.");
            }

            // Either a packaging or a description must be present; when a packaging is selected,
            // an empty description is accepted.
            if (produtoEmbalagemBase == null && StringUtils.IsEmpty(this.txtDescricao.Text))
            {
                this.txtDescricao.Focus();

                throw new Exception("Uma Embalagem e/ou uma Descrição devem ser preenchidas.");
            }
        }

        /// <summary>
        /// Protected control fields bound in Master_OnFrmLoad and read in
        /// Master_OnValidateFormFields.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlCategoria;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected Ext.Net.CompositeField compositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemBase;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemBaseDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtQtdeEmbalagem;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAdicional;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoAdicional;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAceitaMultiplosAdicionais;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsRemovedor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoRemovedor;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAceitaMultiplosRemovedores;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsModificador;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoModificador;
        protected Ext.Net.CompositeField compositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCategoriaModificador;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCategoriaModificadorDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsInativo;


        /// <summary>
        /// Builds a select list of the columns the form needs and a criteria from the primary key,
        /// then loads the record through GetEntityByCriteria. Only the modifier category's Id is
        /// selected, while the packaging gets both Id and Descricao. Because the IsLoaded check
        /// comes first, a later call with a different primaryKey still returns the record loaded
        /// first.
        /// </summary>
        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            // carrega aqui, porque precisamos carregar antes de criar a nova guia, senão a `ProdutoAdicional` sai nula depois que é criada a nova guia 
            this.ProdutoAdicional = this.ProdutoAdicional ?? new ProdutoAdicionalVO();
            if (!ProdutoAdicional.IsLoaded)
            {
                var produtoAdicionalVO = new ProdutoAdicionalVO();
                var selectFields = ExpressionList.New(
                    () => produtoAdicionalVO.Id,
                    () => produtoAdicionalVO.Descricao,
                    () => produtoAdicionalVO.QtdeEmbalagem,
                    () => produtoAdicionalVO.ProdutoEmbalagemBase.Id,
                    () => produtoAdicionalVO.ProdutoEmbalagemBase.Descricao,
                    () => produtoAdicionalVO.IsInativo,
                    () => produtoAdicionalVO.IsAdicional,
                    () => produtoAdicionalVO.PrecoAdicional,
                    () => produtoAdicionalVO.IsAceitaMultiplosAdicionais,
                    () => produtoAdicionalVO.IsRemovedor,
                    () => produtoAdicionalVO.DescontoRemovedor,
                    () => produtoAdicionalVO.IsAceitaMultiplosRemovedores,
                    () => produtoAdicionalVO.IsModificador,
                    () => produtoAdicionalVO.PrecoModificador,
                    () => produtoAdicionalVO.ProdutoAdicionalCategoriaModificador.Id);

                // The criteria is built from the entity's key definition together with the
                // primaryKey string passed in by the master.
                var where = DetachedCriteria.NewFromKeys(produtoAdicionalVO, primaryKey);

                ProdutoAdicional = produtoAdicionalVO.GetEntityByCriteria(selectFields, where);
            }

            return ProdutoAdicional;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the page is placed under a master of any other
        /// type.
        /// </summary>
        public WMCadastroOperacao Master { get { return (WMCadastroOperacao)this.Page.Master; } }
    }
}
