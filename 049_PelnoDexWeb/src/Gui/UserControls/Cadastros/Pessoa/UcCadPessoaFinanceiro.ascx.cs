/*
 * Keeps the bank-account rows of a person in a detail grid and saves them with that person.
 * LoadGrid uses a PessoaFinanceiroVO template to bind each column to an entity property and to the
 * edit-form control that fills it. It also points the bank search field at its lookup page.
 * GetCriteria limits stored rows to the father person's Id. SaveEntity takes the father entity and
 * saves every grid row with Pessoa set to that father. It then deletes the rows whose keys are
 * listed in the hidden delete field, but only those that belong to that father.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public class UcCadPessoaFinanceiro : UcPessoaGridUnpersistentBaseControl
    {
        public UcCadGridUnpersistent entityDependenciesGrid;
        protected CompositeField cpfBanco;
        protected PEntitySearchField txtBanco;
        protected PTextBox txtBancoDescricao;
        protected PTextBox txtAgencia;
        protected PTextBox txtConta;
        protected PCheckBox chkChequeEspecial;
        protected PTextBox txtTelefoneAgencia;
        protected PTextBox txtGerente;
        protected PTextArea txtObservacao;

        public override UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// The new entity is only a template. Inside the lambda it names the property path
        /// Pessoa.Id, which is compared with the father's Id. The direct cast means fatherEntity
        /// must be a PessoaVO, or an InvalidCastException is raised when the lambda is evaluated.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            PessoaFinanceiroVO entity = new PessoaFinanceiroVO();

            return EntityUtils.GetCriteria(() => entity.Pessoa.Id ==
                                                      ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Edit-window size in pixels for this detail, set after the base load. The other
            // Pessoa details in this folder use their own sizes (560x220 and 550x560).
            this.entityDependenciesGrid.WinCadastro.Width = 550;
            this.entityDependenciesGrid.WinCadastro.Height = 420;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            PessoaFinanceiroVO entity = new PessoaFinanceiroVO();

            // SaveEntity later reads FatherDataColumn.Property to write the father into each row,
            // so this must point at the Pessoa property.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Financeiro";
            args.Configure.EntityInstance = entity;

            // Each AddColumn links three things: a property path, the renderer used to show it in
            // the grid, and the form control that edits it. Banco.Descricao is fed by
            // txtBancoDescricao, which is also the bank lookup's DefaultTextControl further down.
            args.Configure.AddColumn(() => entity.Banco.Descricao,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() },
                                     this.txtBancoDescricao);

            args.Configure.AddColumn(() => entity.Agencia,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() },
                                     this.txtAgencia);

            args.Configure.AddColumn(() => entity.Conta,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() },
                                     this.txtConta);

            args.Configure.AddColumn(() => entity.ChequeEspecial,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.BooleanRendererPtBr() },
                                     this.chkChequeEspecial);

            // The phone is shown through PhoneRenderer. On save, the stored value is replaced by
            // what OnlyNumericChars returns.
            args.Configure.AddColumn(() => entity.TelefoneAgencia,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.PhoneRenderer() },
                                     this.txtTelefoneAgencia);

            args.Configure.AddColumn(() => entity.Gerente,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() },
                                     this.txtGerente);

            args.Configure.AddColumn(() => entity.Observacao,
                                     new RowBodyColumnMetaData { Renderer = new UI.Rendering.Renderer() },
                                     this.txtObservacao);

            // The bank search field is not a grid column of its own. It is bound straight to
            // Banco, and the text it finds lands in txtBancoDescricao.
            this.txtBanco.SetDataColumn(() => entity.Banco, null);
            this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
            this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
            // The trigger click and special keys both use the shared lookup handlers, which open
            // the page given in ConsultaUrl.
            this.txtBanco.DirectEvents.TriggerClick.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtBanco.DirectEvents.SpecialKey.Event +=
                new ComponentDirectEvent.DirectEventHandler(
                UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

        }

        /// <summary>
        /// Does work only when the father column is a BelongsTo attribute. In any other case it
        /// saves nothing and returns null. On success it returns the same list of rows that it
        /// saved.
        /// </summary>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, Boolean deleteAll = false)
        {
            try
            {
                if (this.EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
                {
                    Type entityType = this.EntityGridUnpersistent.EntityInstance.GetType();

                    List<PelnoDexEntity> entityList = this.GetEntityList();

                    foreach (PelnoDexEntity entity in entityList)
                    {
                        PessoaFinanceiroVO entityFinanceiro = (PessoaFinanceiroVO)entity;

                        // Normalizes the phone before saving, so the stored value is the output of
                        // OnlyNumericChars and not the formatted text typed in the form.
                        string telefoneAgencia = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(entityFinanceiro.TelefoneAgencia);

                        entityFinanceiro.TelefoneAgencia = telefoneAgencia;

                        // Uses reflection (PropertyInfo.SetValue with no index) to set the father
                        // property, which is Pessoa, to the fatherEntity passed in.
                        this.EntityGridUnpersistent.FatherDataColumn.Property.SetValue(entityFinanceiro, fatherEntity, null);

                        em.Save(entityFinanceiro);
                    }

                    // The hidden field holds keys separated by '@'. For example "A@B@" splits into
                    // "A", "B" and a trailing empty piece, and the empty-string check below skips
                    // that piece.
                    if (!String.IsNullOrEmpty(this.HiddenEntitiesToDelete.StatelessValue.ToString()))
                    {
                        string[] entitiesToDelete =
                            this.HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');

                        foreach (string entityToDelete in entitiesToDelete)
                        {
                            if (!String.IsNullOrEmpty(entityToDelete))
                            {
                                // Loads the stored row by its key, using the grid's entity
                                // instance to pick the entity type.
                                IEntity entity =
                                    EntityUtils.GetEntityByKeys<IEntity>(em,
                                                                         this.EntityGridUnpersistent.EntityInstance,
                                                                         entityToDelete);

                                PessoaFinanceiroVO entityFinanceiroExcluir = entity as PessoaFinanceiroVO;

                                // A row is deleted only if it loads as a PessoaFinanceiroVO and
                                // its Pessoa Id equals the father's Id. Object.Equals compares the
                                // Ids by value even when they are boxed, and a null result is
                                // skipped.
                                if (entityFinanceiroExcluir != null &&
                                    entityFinanceiroExcluir.Pessoa != null &&
                                    Object.Equals(entityFinanceiroExcluir.Pessoa.Id, ((PessoaVO)fatherEntity).Id))
                                {
                                    em.Delete(entity);
                                }
                            }
                        }
                    }

                    return entityList;
                }

                return null;
            }
            catch
            {
                // A bare throw passes the exception on with its original stack trace.
                throw;
            }
        }
    }
}
