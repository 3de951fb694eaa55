/*
 * Lets a user edit a person's commercial and personal references in a grid, where rows stay in the
 * grid until SaveEntity writes them. GetCriteria loads only the rows that belong to the parent
 * person. LoadGrid binds the Pessoa link and each column to its editor textbox. SaveEntity then
 * saves every row with the parent set and deletes the rows whose keys were queued in the hidden
 * field.
 */
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.Manager;
using TextRenderer = PelnoDex.Web.UI.Rendering.TextRenderer;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
	public partial class UcCadPessoaReferencia : UcPessoaGridUnpersistentBaseControl
	{
		public override UcGridUnpersistentBase EntityGridUnpersistent { get { return entityDependenciesGrid.EntityGridUnpersistent; } }

		public override DetachedCriteria GetCriteria(IEntity fatherEntity)
		{
			PessoaReferenciaVO entity = new PessoaReferenciaVO();

			#region [[ BASIC CODE ]]
			// Selects references whose Pessoa id equals the parent's id, read through a cast
			// inside the expression, so fatherEntity is expected to be a PessoaVO.
			DetachedCriteria criteria = EntityUtils.GetCriteria
			(
				() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id
			);

			return criteria;
			#endregion
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			#region [[ BASIC CODE ]]
			base.Page_Load(sender, e);
			// Sizes the row entry window in pixels only after the base load has run.
			entityDependenciesGrid.WinCadastro.Width = new Unit(560);
			entityDependenciesGrid.WinCadastro.Height = new Unit(190);
			#endregion
		}

		protected override void LoadGrid(LoadGridEventArgs args)
		{
			PessoaReferenciaVO entity = new PessoaReferenciaVO();
			// Marks Pessoa as the column that links each row to its parent; SaveEntity saves and
			// deletes only when this column is a BelongsToAttribute.
			EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

			#region [[ GRID JSON CONFIGURATION ]]
			args.Configure.Title = "Referência Comercial/Pessoal";
			args.Configure.EntityInstance = entity;

			txtPessoaReferencia.SetDataColumn(() => entity.PessoaReferencia);
			txtPessoaReferencia.DefaultTextControl = txtPessoaReferenciaNome;
			txtPessoaReferencia.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
			// Click and special-key lookups share the common handlers, and the window size comes
			// from the handler below.
			txtPessoaReferencia.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtPessoaReferencia.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
			txtPessoaReferencia.WinConsultaBeforeShow += txtPessoaReferencia_WinConsultaBeforeShow;

			// The code column has no editor control, while each of the next three columns is bound
			// to a textbox in the entry window.
			ControlUtils.AddColumn(args.Configure, () => entity.PessoaReferencia.Id, new RowBodyColumnMetaData { Lazy = true, Header = "Código" });
			ControlUtils.AddColumn(args.Configure, () => entity.PessoaReferenciaNome, new RowBodyColumnMetaData { Renderer = new Renderer() }, txtPessoaReferenciaNome);
			ControlUtils.AddColumn(args.Configure, () => entity.Fone, new RowBodyColumnMetaData { Renderer = new PhoneRenderer() }, txtFone);
			ControlUtils.AddColumn(args.Configure, () => entity.Observacao, new RowBodyColumnMetaData { Renderer = new TextRenderer() }, txtObservacao);
			#endregion

		}

		void txtPessoaReferencia_WinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args)
		{
			args.Width = 700;
			args.Height = 600;
		}

		public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deletaAll = false)
		{
			try
			{
				// Any other kind of parent column skips both saving and deleting and returns null.
				if (EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
				{
					List<PelnoDexEntity> entities = GetEntityList();


					foreach (PelnoDexEntity entity in entities)
					{
						PessoaReferenciaVO referencia = (PessoaReferenciaVO)entity;
						// Strips every non-digit before saving, so "(11) 5555-1234" is stored as
						// "1155551234".
						string fone = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(referencia.Fone);
						referencia.Fone = fone;
						// Sets the parent on every row, new or edited, so each saved reference
						// points to the person being saved.
						EntityGridUnpersistent.FatherDataColumn.Property.SetValue(referencia, fatherEntity, null);
						em.Save(referencia);
					}


					// Removed rows arrive as keys joined by '@', for example "3@7@"; empty pieces
					// are skipped and keys that no longer match a row of this person are ignored.
					if (!String.IsNullOrEmpty(HiddenEntitiesToDelete.StatelessValue.ToString()))
					{
						String[] keys = HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');
						foreach (String key in keys)
						{
							if (!String.IsNullOrEmpty(key))
							{
								IEntity deletar = EntityUtils.GetEntityByKeys<IEntity>(em, this.EntityGridUnpersistent.EntityInstance, key);
								// The parent-id match keeps a queued key from deleting a reference
								// that belongs to another person.
								if (deletar is PessoaReferenciaVO referenciaExcluir && referenciaExcluir.Pessoa != null &&
									Object.Equals(referenciaExcluir.Pessoa.Id, ((PessoaVO)fatherEntity).Id))
								{
									em.Delete(deletar);
								}
							}
						}
					}
					// Returns the rows that were saved, with their phones already reduced to
					// digits.
					return entities;
				}
				return null;
			}
			catch
			{
				throw;
			}
		}
	}
}
