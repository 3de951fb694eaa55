/*
 * Code-behind for the fuel tank edit form, which takes loading and saving over from the master.
 * Page load registers three hooks. The form-load handler binds the controls and switches to manual
 * save without automatic fill. The save handler builds and stores the tank, and GetCustomEntity
 * supplies the record to edit. The loaded tank is cached in Tanque for the page instance, and
 * saving can also flag the chosen product as fuel.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
	public partial class FrmCad_PostoCombustivelTanqueOperacao : WPCadastroOperacao
	{
		/// <summary>
		/// Cache for the edited tank; null until GetTanque first runs, then reused for the rest of
		/// this page instance.
		/// </summary>
		private PostoCombustivelTanqueVO Tanque { get; set; }

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            // This handler runs on OnManualSaveEntity and does both the fill and the save.
            Master.OnManualSaveEntity += Master_OnManualFillEntity;
            // Assigned with = rather than +=, so it replaces any delegate the master already held.
            Master.GetCustomEntity = Master_GetCustomEntity;
		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
            // Manual save on and automatic fill off, so the values reach the entity through
            // Master_OnManualFillEntity.
            args.IsManualSave = true;
            args.IsAutomaticallyFillEntity = false;
            PostoCombustivelTanqueVO entityInstance = new PostoCombustivelTanqueVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
			txtCapacidade.SetDataColumn(() => entityInstance.Capacidade);

            txtProduto.SetDataColumn(() => entityInstance.Produto);
            txtProduto.DefaultTextControl = txtProdutoDescricao;
            txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_Produto.aspx";
            txtProduto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProduto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            PostoCombustivelTanqueVO tanque = (PostoCombustivelTanqueVO)args.EntityInstance;

            ProdutoVO produtoVO = new ProdutoVO();
            // Reads the chosen product with only Id, Descricao and IsCombustivel projected, enough
            // for the fuel check below.
            tanque.Produto = txtProduto.GetEntity<ProdutoVO>(ExpressionList.New(() => produtoVO.Id, () => produtoVO.Descricao, () => produtoVO.IsCombustivel));
            // A product not yet flagged as fuel is marked loaded, flagged and saved with only
            // IsCombustivel in the update list. For example, picking a product whose IsCombustivel
            // is false writes true to it before the tank is saved. A product that is already
            // flagged is not written.
            if (!tanque.Produto.IsCombustivel)
            {
                tanque.Produto.MakeLoaded();
                tanque.Produto.IsCombustivel = true;
                args.EntityManager.Save(tanque.Produto, ExpressionList.New(() => tanque.Produto.IsCombustivel));
            }

            // Produto was already set from txtProduto above, so only Empresa, Descricao and
            // Capacidade are copied here.
            tanque.SetEntityValue(txtEmpresa);
            tanque.SetEntityValue(txtDescricao);
            tanque.SetEntityValue(txtCapacidade);

            args.EntityManager.Save((IManagedEntity)tanque);
            args.IsOperationOk = true;
        }

        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            return GetTanque(primaryKey);
        }

        /// <summary>
        /// Returns the cached Tanque once it is loaded. Otherwise it queries by primaryKey,
        /// projecting the tank's own fields, the company's person Id and NomeRazao, and the
        /// product's Id, IsCombustivel and Descricao, then caches the result.
        /// </summary>
        private PelnoDexEntity GetTanque(string primaryKey)
        {
            // When nothing is cached, a fresh instance stands in so the IsLoaded check has an
            // object to test.
            Tanque = Tanque ?? new PostoCombustivelTanqueVO();

            if (!Tanque.IsLoaded)
            {
                PostoCombustivelTanqueVO tanqueVO = new PostoCombustivelTanqueVO();

                ICollection<Expression<Func<object>>> projectionList = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => tanqueVO.Id, () => tanqueVO.Descricao, () => tanqueVO.Capacidade,
                                                                                                                         () => tanqueVO.Empresa.Id, () => tanqueVO.Empresa.PessoaJuridica.Pessoa.Id, () => tanqueVO.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                                                                                                                         () => tanqueVO.Produto.Id, () => tanqueVO.Produto.IsCombustivel, () => tanqueVO.Produto.Descricao);

                // The query result replaces the cached value.
                Tanque = EntityUtils.GetEntityByCriteria<PostoCombustivelTanqueVO>(tanqueVO, projectionList, DetachedCriteria.NewFromKeys(tanqueVO, primaryKey));
            }

            return Tanque;
        }

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

    }
}
