/*
 * Manages the grid of authorized people attached to a person record, holding rows in memory until
 * the parent is saved. LoadGrid binds each column to an input control and hooks the CPF check that
 * runs before a row is added, while GetCriteria supplies the filter that ties stored rows to the
 * parent person's Id. SaveEntity writes every grid row through the entity manager, stamping audit
 * fields, and then deletes rows whose keys were queued in the hidden field, but only those that
 * belong to the same person. Nothing is saved unless the grid's father column is a direct
 * belongs-to relation.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using System.Collections.Generic;
using Veltatec.Base.Validators;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaAutorizada : UcPessoaGridUnpersistentBaseControl
    {
        /// <summary>
        /// Host grid control; both EntityGridUnpersistent and the add/edit popup window are reached
        /// through it.
        /// </summary>
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected PTextBox txtNome;
        protected PTextBox txtCPF;
        protected PTextBox txtRG;
        protected PTextBox txtCargo;
        protected PTextArea txtEndereco;

        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase
            EntityGridUnpersistent
        { get { return entityDependenciesGrid.EntityGridUnpersistent; } }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            // The new instance only serves as a template for the expression; the criteria match
            // rows whose Pessoa.Id equals the parent's Id, and the cast throws
            // InvalidCastException if the parent is not a PessoaVO.
            var entity = new PessoaAutorizadaVO();
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Fixes the size of the add/edit popup window at 460 by 300.
            this.entityDependenciesGrid.WinCadastro.Width = 460;
            this.entityDependenciesGrid.WinCadastro.Height = 300;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new PessoaAutorizadaVO();

            // Subscribed here so the CPF check runs before each row enters the grid.
            entityDependenciesGrid.BeforeAddGrid += BeforeAddGrid;

            // Marks Pessoa as the column linking each row to its parent; SaveEntity later tests
            // this column for BelongsToAttribute.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Pessoas Autorizadas";
            args.Configure.EntityInstance = entity;
            args.Configure.AddColumn(() => entity.Nome,
                new RowBodyColumnMetaData { Renderer = new Renderer(), Header = "Nome" }, this.txtNome);

            // CPF is shown through CpfCnpjRenderer, while the other columns use the plain
            // Renderer.
            args.Configure.AddColumn(() => entity.Cpf,
                new RowBodyColumnMetaData { Renderer = new CpfCnpjRenderer(), Header = "CPF" }, this.txtCPF);

            args.Configure.AddColumn(() => entity.Rg,
                new RowBodyColumnMetaData { Renderer = new Renderer(), Header = "RG" }, this.txtRG);

            args.Configure.AddColumn(() => entity.Endereco,
                new RowBodyColumnMetaData { Renderer = new Renderer(), Header = "Endereço" }, this.txtEndereco);

            args.Configure.AddColumn(() => entity.Cargo,
                new RowBodyColumnMetaData { Renderer = new Renderer(), Header = "Cargo" }, this.txtCargo);

        }

        private void BeforeAddGrid(IEntity entity)
        {
            // Only digits are kept, so "123.456.789-09" becomes "12345678909" before validation.
            string cpf = StringUtils.OnlyNumericChars(this.txtCPF.Text);
            // A CPF that is blank or holds no digits skips validation, and the row is added
            // without it.
            if (StringUtils.IsEmpty(cpf))
                return;

            bool valido = ValidatorHelper.ValidarCpf(cpf);

            if (!valido)
            {
                // The exception aborts the add, so a row with an invalid CPF does not reach the
                // grid.
                throw new Exception("CPF inválido.");
            }
        }

        public override System.Collections.Generic.List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            try
            {
                //só salva se o dono do grid for uma relação direta....
                if (this.EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
                {

                    // The cast assumes the parent is a PessoaVO; this same person is set on new
                    // rows and compared against in the deletion step below.
                    var pessoa = (PessoaVO)fatherEntity;

                    //Pega a lista de entidades virtuais que estão dentro do grid....
                    var gridEntities = this.GetEntityList();

                    // Selects every stored row of this parent; it is used only for the bulk delete
                    // when deleteAll is true.
                    var relationshipCriteria = base.GetProperCriteria(fatherEntity);

                    //caso seja para apagar todas as entidades do grid...
                    if (deleteAll)
                        em.Delete((IManagedEntity)this.EntityGridUnpersistent.EntityInstance, relationshipCriteria);

                    // Varre a lista caso exista alguma coisa
                    foreach (PelnoDexEntity gridItem in gridEntities)
                    {
                        var entity = (PessoaAutorizadaVO)gridItem;

                        // The bulk delete above removed the stored rows, so each grid item is
                        // marked unloaded; when IsLoaded then reads false the item takes the
                        // insert path and is written again with the parent link and inclusion
                        // stamps.
                        if (deleteAll)
                            entity.MakeUnloaded();


                        // Only the listed properties are passed to Save: the alteration stamps
                        // always, the parent and inclusion stamps only for new rows, so existing
                        // rows keep their original inclusion user and date.
                        var propertiesList = ExpressionList.NewList(
                            () => entity.Nome,
                            () => entity.Cpf,
                            () => entity.Rg,
                            () => entity.Cargo,
                            () => entity.Endereco,
                            () => entity.UsuarioAlteracao,
                            () => entity.DataAlteracao);

                        var usuario = PageUtils.GetUsuarioLogado(this.Page);
                        // One timestamp per row serves both alteration and, on new rows,
                        // inclusion, so the two match on insert.
                        var dateTime = DateTime.Now;

                        entity.UsuarioAlteracao = usuario;
                        entity.DataAlteracao = dateTime;

                        if (!entity.IsLoaded)
                        {
                            entity.Pessoa = pessoa;
                            entity.UsuarioInclusao = usuario;
                            entity.DataInclusao = dateTime;

                            propertiesList.Add(() => entity.Pessoa);
                            propertiesList.Add(() => entity.UsuarioInclusao);
                            propertiesList.Add(() => entity.DataInclusao);
                        }

                        em.Save(entity, propertiesList.ToArray());
                    }


                    // Keys of rows to delete, separated by '@'.
                    var entityToDelete = this.HiddenEntitiesToDelete.StatelessValue.ToString();
                    if (!string.IsNullOrEmpty(entityToDelete))
                    {
                        // "12@34@" splits into "12", "34" and an empty string; the empty piece is
                        // skipped below.
                        var entitiesPrimaryKey = entityToDelete.ToString().Split('@');

                        foreach (string entityPrimaryKey in entitiesPrimaryKey)
                        {
                            if (!string.IsNullOrEmpty(entityPrimaryKey))
                            {
                                // Each key is looked up in storage; when the lookup returns null
                                // the key is ignored.
                                var entityPessoaAutorizada = EntityUtils.GetEntityByKeys<IEntity>(
                                    em, this.EntityGridUnpersistent.EntityInstance, entityPrimaryKey);

                                // The ownership check keeps a queued key from deleting an
                                // authorized person that belongs to some other parent.
                                if (entityPessoaAutorizada != null && PertenceAPessoa(entityPessoaAutorizada, pessoa))
                                    em.Delete((IManagedEntity)entityPessoaAutorizada);
                            }
                        }
                    }

                    // The caller gets the in-memory grid rows, including those just saved.
                    return gridEntities;
                }

                // With any other kind of father relation nothing is saved or deleted and the
                // caller gets null.
                return null;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// True only when the record is a PessoaAutorizadaVO whose Pessoa is set and whose Id
        /// equals the given person's Id; object.Equals compares the Ids by value even when boxed,
        /// and any null yields false.
        /// </summary>
        private static bool PertenceAPessoa(IEntity registro, PessoaVO pessoa)
        {
            var autorizada = registro as PessoaAutorizadaVO;
            return autorizada != null
                && autorizada.Pessoa != null
                && pessoa != null
                && object.Equals(autorizada.Pessoa.Id, pessoa.Id);
        }
    }
}
