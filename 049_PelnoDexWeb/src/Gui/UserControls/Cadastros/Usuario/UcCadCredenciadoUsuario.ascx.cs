/*
 * Lists the users linked to a credenciado in an unsaved detail grid. GetCriteria loads rows by the
 * parent's id. Page_Load sizes the popup, hides the edit button and registers BeforeAddGrid, which
 * sets each new row's Credenciado to the grid's parent instance before the row is added. LoadGrid
 * binds the single Usuario.Nome column and the txtUsuario search field to the row's Usuario.
 */
using System;
using System.Linq.Expressions;
using Ext.Net;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Usuario
{
    public class UcCadCredenciadoUsuario : Pessoa.UcPessoaGridUnpersistentBaseControl
    {
        #region Public's Variables
        public Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected CompositeField compositeField1;
        protected PEntitySearchField txtUsuario;
        protected PTextBox txtUsuarioDescricao;
        #endregion

        #region Public's Properties

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return entityDependenciesGrid.EntityGridUnpersistent; }
        }

        #endregion

        #region Public's Methods

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            // The id is read into a local before the lambda, so the expression captures a plain
            // value rather than a cast of fatherEntity; here the parent only needs to implement
            // ICredenciadoVO.
            var valor = ((ICredenciadoVO)fatherEntity).Id;
            var entity = new CredenciadoUsuarioVO();
            return EntityUtils.GetCriteria(
                () => entity.Credenciado.Id == valor);
        }

        #endregion

        #region Protected's Methods

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 170;
            
            // Only the edit button is hidden; the other grid buttons keep their default state.
            this.entityDependenciesGrid.BtnEditar.Visible = false;
            this.entityDependenciesGrid.BeforeAddGrid += BeforeAddGrid;
        }

        private void BeforeAddGrid(IEntity entity)
        {
            CredenciadoUsuarioVO c = (CredenciadoUsuarioVO)entity;
            // The parent instance is cast directly, so it must be a CredenciadoVO; any other
            // ICredenciadoVO type throws InvalidCastException at add time.
            c.Credenciado = (CredenciadoVO)EntityGridUnpersistent.FatherEntityInstance;
        }

        /// <summary>
        /// Método responsável por definir template de colunas e sobrepor propriedades da grid, fonte de dados e etc...
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            //Entidades Padrão
            var entity = new CredenciadoUsuarioVO();


            // Adicionando a coluna *pai* cabeçalho do cadastro
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Credenciado);

            args.Configure.Title = "Usuário";
            args.Configure.EntityInstance = entity;

            // The name column is bound to txtUsuario itself, whereas this document's other grids
            // bind their name column to a description box.
            ControlUtils.AddColumn(args.Configure, () => entity.Usuario.Nome, new RowBodyColumnMetaData(), this.txtUsuario);
            
            // The search field reads and writes the row's Usuario reference, while the column
            // above displays only Usuario.Nome.
            this.txtUsuario.SetDataColumn(() => entity.Usuario);
            
            this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            this.txtUsuario.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtUsuario.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // The lookup window is told not to move focus to the next field when it closes.
            this.txtUsuario.WinConsultaBeforeShow += new WinConsultaBeforeShowEventHandler(e =>
            {
                e.IsMoveNextFocusOnCloseWindow = false;
            });
        }

        #endregion
    }
}
