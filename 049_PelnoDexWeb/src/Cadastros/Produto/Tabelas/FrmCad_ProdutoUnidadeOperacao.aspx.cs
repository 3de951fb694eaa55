/*
 * Edit form for a product unit that saves by hand. Form load binds code, description and sigla and
 * turns on manual save. The save handler then rejects a sigla already used by another unit, or one
 * equal to the description, before passing the entity to the entity manager.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
	public class FrmCad_ProdutoUnidadeOperacao : WPCadastroOperacao
	{
		#region Controls

			protected PPanel pnlPrincipal;
			protected PTextBox txtCodigo;
			protected PTextBox txtSigla;
			protected PTextBox txtDescricao;

		#endregion

		#region Properties

			public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

			/// <summary>
			/// The unit being saved; it is set by the save handler so that IsSiglaDuplicada can
			/// skip the record's own Id.
			/// </summary>
			private ProdutoUnidadeVO unidadeAtual;

		#endregion

		#region Methods

			protected override void Page_Load(object sender, EventArgs e)
			{
				base.Page_Load(sender, e);
				Master.OnFrmLoad += Master_OnFrmLoad;
				Master.OnManualSaveEntity += Master_OnManualSaveEntity;
			}

			private void Master_OnManualSaveEntity(Arguments.ManualOperationEventArgs args)
			{
				var produtoUnidadeVO = (ProdutoUnidadeVO)args.EntityInstance;
				// Must be assigned before IsSiglaDuplicada runs, since that method reads
				// unidadeAtual.Id.
				unidadeAtual = produtoUnidadeVO;
				if (IsSiglaDuplicada(produtoUnidadeVO.Sigla.Trim()))
				{
					throw new Exception($"Há um cadastro com a mesma sigla! \nDescrição: {produtoUnidadeVO.Descricao} - Sigla: {produtoUnidadeVO.Sigla}");
				}

				// The comparison ignores surrounding spaces, so sigla "KG " and description "KG"
				// are rejected.
				if (produtoUnidadeVO.Sigla.Trim() == produtoUnidadeVO.Descricao.Trim())
				{
					throw new Exception("Sigla e Descrição devem ser diferentes !");
				}

				// The flag is set before Save, and neither check above got this far if it threw.
				args.IsOperationOk = true;
				args.EntityManager.Save(produtoUnidadeVO);
			}

			/// <summary>
			/// Returns true when any unit with this sigla has a different Id. For example, saving
			/// unit 5 as "KG" gives true if unit 7 is also "KG", and false if only unit 5 is.
			/// </summary>
			private bool IsSiglaDuplicada(string sigla)
			{
				try
				{
					ProdutoUnidadeVO produtoUnidadeVO = new ProdutoUnidadeVO();
					var produtosSigla = EntityUtils.GetAll(produtoUnidadeVO, DetachedCriteria.New(() => produtoUnidadeVO.Sigla == sigla));
					foreach (ProdutoUnidadeVO produtoSigla in produtosSigla)
					{
						if (!Equals(produtoSigla.Id, unidadeAtual.Id))
						{
							return true;
						}
					}

					return false;
				}
				catch
				{
					throw;
				}
			}

			private void Master_OnFrmLoad(Arguments.FrmLoadEventArgs args)
			{
				ProdutoUnidadeVO entityInstance = new ProdutoUnidadeVO();

				// Turns on manual save mode, which fits the OnManualSaveEntity handler subscribed
				// in Page_Load.
				args.IsManualSave = true;

				txtCodigo.SetDataColumn(() => entityInstance.Id);
				txtDescricao.SetDataColumn(() => entityInstance.Descricao);
				txtSigla.SetDataColumn(() => entityInstance.Sigla);

			}

		#endregion
	}
}
