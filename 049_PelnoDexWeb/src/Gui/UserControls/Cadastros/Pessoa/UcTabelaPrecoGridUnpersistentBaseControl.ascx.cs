/*
 * Base for grid controls whose parent is a price table, giving the grid a new TabelaPrecoVO as its
 * parent once the base load finishes.
 */
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using System;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
	public abstract class UcTabelaPrecoGridUnpersistentBaseControl : UcGridUnpersistentBaseControl
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			EntityGridUnpersistent.FatherEntityInstance = new TabelaPrecoVO();
		}
	}
}
