/*
 * Shows a user's menu-access entries in an unsaved detail grid and lets the Permissao check box be
 * changed in place. LoadGrid makes the check column editable and attaches the selected rows,
 * encoded on the client, to the row-select direct event. OnRowSelect reads that payload and writes
 * the new Permissao value into the matching item of EntitySerializedCollection. It then stores the
 * whole collection, binary-serialized and Base64-encoded, in HiddenCommandList. GetCriteria loads
 * rows by the parent user's id.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Exceptions;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Ext.Net;
using Veltatec.Serialization.Serializable;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Seguranca
{
	public class UcCadUsuarioAcessoMenu : UcGridUnpersistentBaseControl
    {
        #region Protected's Variables
        protected Generic.UcGridUnpersistent entityGridUnpersistent;
        #endregion

        #region Public's Properties
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityGridUnpersistent;
            }
        }
        #endregion

        #region Public's Methods
        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new UsuarioAcessoMenuVO();
            return EntityUtils.GetCriteria(
                () => entity.Usuario.Id == ((UsuarioVO)fatherEntity).Id);
        }
        #endregion

        #region Protected's Methods
        /// <summary>
        /// Método responsável por definir template de colunas e sobrepor propriedades da grid, fonte de dados e etc...
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            //Entidades Padrão
            var entity = new UsuarioAcessoMenuVO();

            //Configurando tamanho das colunas e agrupamentos da grid.
            RowBodyColumnDictionary columns = new RowBodyColumnDictionary();
            var gp = EntityGridUnpersistent.GridPanel;

            // Adicionando a coluna *pai* cabeçalho do cadastro
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Usuario);

            args.Configure.Title = "Acessos - Menus";
            args.Configure.EntityInstance = entity;

            args.Configure.FatherEntityInstance = new UsuarioVO();
            args.Configure.HasColumnModel = true;

            // The third column is made editable only if it is a CheckColumn; for any other type
            // the as-cast yields null and the column is left alone.
            CheckColumn chkSelecao = gp.ColumnModel.Columns[2] as CheckColumn;
            if (chkSelecao != null)
                chkSelecao.Editable = true;
            
            // ParameterMode.Raw sends the string as client script, evaluated when a row is
            // selected. The doubled braces come through String.Format as literal ones, so a grid
            // with ClientID gp1 yields Ext.encode(gp1.getRowsValues({selectedOnly : true})).
            Parameter parameter = new Parameter("Permissao", String.Format("Ext.encode({0}.getRowsValues({{selectedOnly : true}}))", EntityGridUnpersistent.GridPanel.ClientID), ParameterMode.Raw);
            EntityGridUnpersistent.RowSelModel.DirectEvents.RowSelect.ExtraParams.Add(parameter);

            this.EntityGridUnpersistent.RowSelect += new ComponentDirectEvent.DirectEventHandler(this.OnRowSelect);

            // Cell edits call a client-side function named afterEdit, which must exist on the
            // page.
            this.EntityGridUnpersistent.GridPanel.Listeners.AfterEdit.Handler = @"afterEdit(e);";
        }
        #endregion

        #region Private's
        private void OnRowSelect(object sender, DirectEventArgs e)
        {
            // The payload is a JSON array of the selected rows, each a dictionary keyed by field
            // path, and only the first row is used.
            string listaModificados = e.ExtraParams["Permissao"];
            //Alterações a serem incluídas
            List<Dictionary<String, Object>> listModified = JSON.Deserialize<List<Dictionary<String, Object>>>(listaModificados);
            //Unico
            Dictionary<String, Object> modified = listModified[0];

            //path de acesso a coluna desejada
            UsuarioAcessoMenuVO entity = new UsuarioAcessoMenuVO();
            // The full access path of Permissao is the key used both in the row dictionary and as
            // the serialized item's Key.
            String keyPermissao = ExpressionProcessor.GetFullQualifiedAccessPath(() => entity.Permissao);
            //valor da celula
            bool valuePermissao = (bool)modified[keyPermissao];

            // The row is found by matching its PrimaryKey against GetSelectedId, and its Permissao
            // item is then updated. Find returns null when nothing matches, so the chained calls
            // need both the row and the item to exist. The changed collection then replaces
            // HiddenCommandList's earlier value.
            EntitySerializableObjectCollection collection = this.EntitySerializedCollection;
            //Buscando a entidade e localizando o item manipulado (usuario)
            EntitySerializableItem eo = collection.Find(x => x.PrimaryKey == GetSelectedId).EntityItemList.Find(x => x.Key == keyPermissao);
            //Alterando o valor do atributo de controle de persistencia "Permissao"
            eo.Value = valuePermissao;
            //Serializando
            this.HiddenCommandList.StatelessValue = System.Convert.ToBase64String(new Veltatec.Serialization.Serializers.BinarySerializer().Serialize(collection));
        }
        #endregion
		
	}
}
