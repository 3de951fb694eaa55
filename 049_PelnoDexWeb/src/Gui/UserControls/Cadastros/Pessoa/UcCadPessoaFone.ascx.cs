/*
 * Keeps a person's phone numbers in an unpersisted grid whose rows stay serialized until the
 * parent person is saved. LoadGrid binds the grid columns to the edit fields and hooks
 * BeforeAddGrid, which clears the default flag on the live rows whenever the incoming row is
 * marked default. HasFonePadrao checks the live rows before saving, and SaveEntity then writes
 * each row under the given person and deletes the keys collected in the hidden field.
 * FillConsultaPessoaTelefone fills the grid from lookup results through the same BeforeAddGrid
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Business.Services.Pessoa.Results;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaFone : UcPessoaGridUnpersistentBaseControl
    {
        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            PessoaFoneVO entity = new PessoaFoneVO();
            // The new instance only supplies the property path for the expression, which selects
            // phones whose Pessoa Id equals the father's Id; fatherEntity must be a PessoaVO or
            // the cast throws.
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 215;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            PessoaFoneVO entity = new PessoaFoneVO();

            // Marks Pessoa as the father column; SaveEntity saves only when this column is a
            // BelongsToAttribute and sets it by reflection on each row.
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            // Subscribed here so that a default row arriving through the grid resets the defaults
            // of the rows already present.
            entityDependenciesGrid.BeforeAddGrid += new Action<IEntity>(this.BeforeAddGrid);

            args.Configure.Title = "Fone";
            args.Configure.EntityInstance = entity;
            // Each column ties a property path to its renderer and to the edit control that feeds
            // it.
            args.Configure.AddColumn(() => entity.Fone, new RowBodyColumnMetaData() { Renderer = new PhoneRenderer() }, this.txtFone);
            args.Configure.AddColumn(() => entity.FoneTipo.Descricao, new RowBodyColumnMetaData() { Renderer = new PelnoDex.Web.UI.Rendering.Renderer() }, this.txtTipoFoneDescricao);
            args.Configure.AddColumn(() => entity.Padrao, new RowBodyColumnMetaData() { Renderer = new BooleanRendererPtBr() }, this.chkPadrao);

            // The search field stores the FoneTipo entity and shows its description in
            // txtTipoFoneDescricao, the same control bound to the description column.
            this.txtTipoFone.SetDataColumn(() => entity.FoneTipo);
            this.txtTipoFone.DefaultTextControl = this.txtTipoFoneDescricao;

            this.txtTipoFone.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_PessoaFoneTipo.aspx";

            this.txtTipoFone.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoFone.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Keeps focus on the field after the lookup window closes instead of moving it on.
            this.txtTipoFone.WinConsultaBeforeShow += delegate (PelnoDex.Web.UI.Entity.Controls.Delegates.Args.WinConsultaBeforeShowEventArgs e) { e.IsMoveNextFocusOnCloseWindow = false; };
        }

        public void BeforeAddGrid(IEntity entity)
        {
            PessoaFoneVO pessoaFone = (PessoaFoneVO)entity;

            // Only a default row triggers the reset; a non-default row leaves the others as they
            // are. Example: rows A (default) and B, then C added as default, leaves A and B
            // non-default.
            if (pessoaFone.Padrao)
            {
                // Copied into a list first, so the loop runs over a fixed set while UpdateGrid
                // rewrites rows by primary key.
                List<EntitySerializableObject> entitiesList = EntitySerializedCollection.Where(x => x.IsDeleted == false).ToList();
                foreach (EntitySerializableObject entityFone in entitiesList)
                {
                    PessoaFoneVO currentEntity = Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectDeserialize<PessoaFoneVO>(entityFone);
                    currentEntity.Padrao = false;
                    EntityGridUnpersistent.UpdateGrid(entityFone.PrimaryKey, currentEntity);
                }
            }
        }

        public HasPadraoResult HasFonePadrao()
        {
            // Rows flagged deleted are left out of every check below.
            int countEnd = EntitySerializedCollection.Count(x => x.IsDeleted == false);

            PessoaFoneVO endereco = new PessoaFoneVO();

            HasPadraoResult result = new HasPadraoResult();
            result.TabIndex = 3;
            result.Success = true;

            if (countEnd == 0)
            {
                result.Message = "É obrigatório cadastrar um telefone.";
                result.Success = false;
            }
            else if (countEnd == 1)
            {
                // A single live row is made the default by writing the serialized field directly,
                // and Success stays true.
                EntitySerializedCollection.First(x => x.IsDeleted == false).SetField(() => endereco.Padrao, true);
            }
            else
            {
                // Exactly one default passes; none or several fail. Example: three rows with two
                // defaults gives "Defina apenas um telefone como padrão."
                List<PessoaFoneVO> entitiesList = EntitySerializer.EntitySerializableObjectCollectionDeserialize<PessoaFoneVO>(EntitySerializedCollection.Where(x => x.IsDeleted == false));
                List<PessoaFoneVO> buscaPadrao = entitiesList.FindAll(x => x.Padrao == true);
                if (buscaPadrao.Count == 0)
                {
                    result.Message = "É nessessário definir um telefone como padrão.";
                    result.Success = false;
                }
                if (buscaPadrao.Count > 1)
                {
                    result.Message = "Defina apenas um telefone como padrão.";
                    result.Success = false;
                }
            }

            return result;
        }

        public override List<PelnoDex.Domain.Contracts.PelnoDexEntity> SaveEntity(Veltatec.Data.Framework.Manager.IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            try
            {
                // Any other kind of father column saves nothing and returns null.
                if (this.EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
                {
                    List<PelnoDex.Domain.Contracts.PelnoDexEntity> entitiesList = GetEntityList();
                    foreach (PelnoDex.Domain.Contracts.PelnoDexEntity entity in entitiesList)
                    {
                        PessoaFoneVO pessoaFone = (PessoaFoneVO)entity;
                        // Digits only are stored, e.g. "(11) 4321-0000" becomes "1143210000".
                        string somenteNumero = StringUtils.OnlyNumericChars(pessoaFone.Fone);
                        pessoaFone.Fone = somenteNumero;
                        this.EntityGridUnpersistent.FatherDataColumn.Property.SetValue(pessoaFone, fatherEntity, null);
                        em.Save(pessoaFone);
                    }

                    // The hidden field holds row keys joined by '@'; "@12@15" splits into "", "12"
                    // and "15", and the empty piece is skipped.
                    if (!String.IsNullOrEmpty(this.HiddenEntitiesToDelete.StatelessValue.ToString()))
                    {
                        string[] entityKeysToDelete = this.HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');
                        foreach (string key in entityKeysToDelete)
                        {
                            if (!String.IsNullOrEmpty(key))
                            {
                                IEntity entity = EntityUtils.GetEntityByKeys<Veltatec.Domain.Contracts.Contracts.IEntity>(em, EntityGridUnpersistent.EntityInstance, key);
                                // A key with no stored entity, such as a row added and removed
                                // before any save, or a row of another person, is ignored.
                                if (entity is PessoaFoneVO pessoaFoneExcluir && pessoaFoneExcluir.Pessoa != null &&
                                    Object.Equals(pessoaFoneExcluir.Pessoa.Id, ((PessoaVO)fatherEntity).Id))
                                {
                                    em.Delete(entity);
                                }
                            }
                        }
                    }

                    // The caller gets the saved rows with their digit-only numbers and the father
                    // already set.
                    return entitiesList;
                }
                return null;
            }
            catch
            {
                throw;
            }
        }

        public void LoadFones()
        {
            // Reloads the rows using the configuration already held by the grid.
            EntityGridUnpersistent.LoadEntities(EntityGridUnpersistent.Configure);
        }

        public void FillConsultaPessoaTelefone(List<PessoaTelefoneResult> pessoaTelefoneResult)
        {
            int id = 0;
            foreach (var pessoaTelefone in pessoaTelefoneResult)
            {
                // A temporary id from the time and a running counter: at 14:05:09 the first two
                // rows get 1405090 and 1405091, and the eleventh gets 14050910.
                double entityId = string.Format("{0}{1}", DateTime.Now.ToString("HHmmss"), id++).ToDouble();

                PessoaFoneTipoVO foneTipo = new PessoaFoneTipoVO();
                // The phone type is looked up by the description given in the result.
                foneTipo = EntityUtils.GetEntityByCriteria(foneTipo,
                    foneTipo.DefaultTextExpressions
                    , DetachedCriteria.New(() => foneTipo.Descricao == pessoaTelefone.FoneTipoDescricao));

                var fone = new PessoaFoneVO();
                fone.SetEntityId(entityId);
                fone.FoneTipo = foneTipo;
                fone.Fone = pessoaTelefone.Fone;
                fone.Padrao = pessoaTelefone.Padrao;

                // Called directly so a default row from the results clears earlier defaults before
                // AddGrid inserts it under its primary key.
                BeforeAddGrid(fone);
                EntityGridUnpersistent.AddGrid(fone.PrimaryKey, fone);
            }
        }
    }
}
