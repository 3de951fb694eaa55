/*
 * Manages a person's addresses in an editable grid whose rows live as serialized entities in
 * EntitySerializedCollection, each marked deleted or live, and are edited through a pop-up form.
 * Page_Load wires lookup fields for neighbourhood, municipality, country and address type, plus a
 * postal-code trigger, and LoadGrid defines the grid columns, each bound to one of those form
 * controls. BtnCep_Click fills the form from a postal-code query, creating a neighbourhood record
 * when none matches. BeforeAddGrid keeps a single default address by clearing the flag on the
 * other live rows, and FillConsultaPessoaEndereco runs it before adding each row built from query
 * results. HasEnderecoPadrao then checks the default flag across the live rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.WebUtils.Result;
using PelnoDex.WebUtils.Utils;

using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using System.Collections;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Base.Utils;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.WebUtils.Utils;
using PelnoDex.WebUtils.Result;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    /// <summary>
    /// The grid's form fields, columns and default-address checks are all defined here, and the
    /// inherited EntitySerializedCollection holds the rows.
    /// </summary>
    public class UcCadPessoaEndereco : UcPessoaGridUnpersistentBaseControl
    {
        #region Propriedades de Encapsulamento

        /// <summary>
        /// Inner grid control. Page_Load uses it directly for the add event and the window size,
        /// and EntityGridUnpersistent exposes its grid.
        /// </summary>
        public UcCadGridUnpersistent entityDependenciesGrid;

        /// <summary>
        /// Every grid operation in this class (columns, add, update, reload) goes through this
        /// property, so it must return the same grid that entityDependenciesGrid shows.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return entityDependenciesGrid.EntityGridUnpersistent; }
        }
        #endregion
        #region Campos Formulário

        public PTriggerField txtCep;
        public PTextBox txtEndereco;

        public PTextBox txtNumero;
        public PTextBox txtComplemento;

        public CompositeField cpfBairro;
        public PEntitySearchField txtBairro;
        public PTextBox txtBairroDescricao;

        public CompositeField cpfMunicipio;
        public PEntitySearchField txtMunicipio;
        public PTextBox txtMunicipioNome;

        protected CompositeField cpfPais;
        protected PEntitySearchField txtPais;
        protected PTextBox txtPaisNome;

        protected PTextBox txtDistrito;

        protected CompositeField cpfEnderecoTipo;
        protected PEntitySearchField txtEnderecoTipo;
        public PTextBox txtEnderecoTipoDescricao;

        protected PCheckBox chkPadrao;

        #endregion


        #region Métodos de Controle de Get's e Set's

        /// <summary>
        /// Builds a query for the addresses whose Pessoa.Id equals the father's Id. The new entity
        /// serves only as the target of the property path in the expression. fatherEntity must be a
        /// PessoaVO, or the cast throws InvalidCastException.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            PessoaEnderecoVO entity = new PessoaEnderecoVO();
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        #endregion

        #region Métodos de Eventos
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            PessoaEnderecoVO entity = new PessoaEnderecoVO();
            // Subscribing here means an address saved from the form with Padrao checked clears the
            // flag on the other rows before it is added.
            entityDependenciesGrid.BeforeAddGrid += BeforeAddGrid;
            entityDependenciesGrid.WinCadastro.Width = 520;
            entityDependenciesGrid.WinCadastro.Height = 380;

            // Each lookup follows the same pattern: bind the field to an entity property, pair it
            // with the text box that shows the found record's description, set the search page,
            // and attach the shared trigger-click and special-key handlers.
            this.txtBairro.SetDataColumn(() => entity.Bairro);
            this.txtBairro.DefaultTextControl = this.txtBairroDescricao;
            this.txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            this.txtBairro.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtBairro.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtMunicipio.SetDataColumn(() => entity.Municipio);
            this.txtMunicipio.DefaultTextControl = this.txtMunicipioNome;
            this.txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            this.txtMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtPais.SetDataColumn(() => entity.Pais);
            this.txtPais.DefaultTextControl = this.txtPaisNome;
            this.txtPais.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Pais.aspx";
            this.txtPais.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPais.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtEnderecoTipo.SetDataColumn(() => entity.EnderecoTipo);
            this.txtEnderecoTipo.DefaultTextControl = this.txtEnderecoTipoDescricao;
            this.txtEnderecoTipo.ConsultaUrl =
                "~/Cadastros/Tabelas/FrmCad_PessoaEnderecoTipo.aspx";
            this.txtEnderecoTipo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEnderecoTipo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Only the address-type lookup turns this off, so focus is not moved to the next field
            // when its search window closes.
            this.txtEnderecoTipo.WinConsultaBeforeShow += (args) => args.IsMoveNextFocusOnCloseWindow = false;

            this.txtCep.SetDataColumn(() => entity.Cep);
            // The extra trigger gives the postal-code field a second button beside its own, and
            // its click runs BtnCep_Click.
            txtCep.Triggers.Add(new FieldTrigger()
            {
                IconCls = "css-class-icon-web"
            });
            // The parameter is a raw client-side expression, so the browser evaluates the field's
            // current value and sends it with the event.
            txtCep.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", txtCep.ClientID), Ext.Net.ParameterMode.Raw));
            txtCep.DirectEvents.TriggerClick.Event += BtnCep_Click;
        }

        /// <summary>
        /// Runs when the grid is configured. It links each row to the father person through Pessoa
        /// and makes any toolbar item with ID btnMapa visible.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            PessoaEnderecoVO entity = new PessoaEnderecoVO();

            EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);
            foreach (var item in EntityGridUnpersistent.ToolBarItems.Where(component => component.ID == "btnMapa"))
            {
                item.Visible = true;
            }

            args.Configure.Title = "Endereço";
            args.Configure.EntityInstance = entity;

            // Each AddColumn pairs an entity property with the form control that edits it. Bairro
            // and Municipio are shown through their description boxes, while Pais is paired with
            // its search field txtPais.
            ControlUtils.AddColumn(args.Configure, () => entity.Descricao, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtEndereco);
            ControlUtils.AddColumn(args.Configure, () => entity.Numero, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtNumero);
            ControlUtils.AddColumn(args.Configure, () => entity.Complemento, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtComplemento);
            // The postal code gets its own renderer, and Padrao below uses a boolean renderer. The
            // other columns use the plain Renderer.
            ControlUtils.AddColumn(args.Configure, () => entity.Cep, new RowBodyColumnMetaData() { Renderer = new CepRenderer() }, txtCep);
            ControlUtils.AddColumn(args.Configure, () => entity.Bairro, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtBairroDescricao);
            ControlUtils.AddColumn(args.Configure, () => entity.Municipio, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtMunicipioNome);
            ControlUtils.AddColumn(args.Configure, () => entity.Pais, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtPais);
            ControlUtils.AddColumn(args.Configure, () => entity.Distrito, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtDistrito);
            // This column reads through EnderecoTipo to its Descricao, unlike the other reference
            // columns, which bind the reference itself.
            ControlUtils.AddColumn(args.Configure, () => entity.EnderecoTipo.Descricao, new RowBodyColumnMetaData() { Renderer = new Renderer() }, txtEnderecoTipoDescricao);
            ControlUtils.AddColumn(args.Configure, () => entity.Padrao, new RowBodyColumnMetaData() { Renderer = new BooleanRendererPtBr() }, chkPadrao);
        }

        /// <summary>
        /// Fills the street, neighbourhood and municipality from a postal-code query. A field is
        /// changed only when the query yields a value for it, and any exception is shown as an
        /// application error.
        /// </summary>
        protected void BtnCep_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Keeps only the digits, so "12345-678" is sent as "12345678".
                string txtRetorno = StringUtils.OnlyNumericChars(txtCep.Text);

                CepResult c = CepUtils.ConsultarCep(txtRetorno);

                string endereco = StringUtils.RemoveSpecials(c.Logradouro).Trim();
                string municipioStr = StringUtils.RemoveSpecials(c.Localidade);
                string bairroStr = StringUtils.RemoveSpecials(c.Bairro);
                string ufStr = c.Uf;

                MunicipioVO municipio = new MunicipioVO();
                // The municipality must match both the name with special characters removed and
                // the state abbreviation. When nothing matches, the municipality field is left as
                // it was.
                municipio = EntityUtils.GetEntityByCriteria(municipio, () => municipio.Nome == municipioStr, () => municipio.Sigla == ufStr);

                BairroVO bairro = new BairroVO();
                // Neighbourhoods are matched by exact name. With several matches the first is
                // used. With none and a non-blank name, a new record is saved at once, whether or
                // not the person is saved later. A blank name leaves the neighbourhood field
                // unchanged.
                IList<BairroVO> listBairro = EntityUtils.GetAll(bairro, () => bairro.Nome == bairroStr);
                if (listBairro.Count == 0)
                {

                    if (bairroStr.Trim() != "")
                    {
                        bairro = new BairroVO() {
                            Nome = bairroStr
                        };

                        EntityUtils.SaveSingleOperation(bairro);
                    }
                    else
                    {
                        bairro = null;
                    }
                }
                else
                {
                    bairro = listBairro.FirstOrDefault();
                }

                // A blank street from the query keeps whatever the user already typed.
                if (!string.IsNullOrEmpty(endereco))
                {
                    this.txtEndereco.Text = endereco;
                }

                if (bairro != null)
                {
                    this.txtBairro.SearchEntity(bairro);
                }

                if (municipio != null)
                {
                    this.txtMunicipio.SearchEntity(municipio);
                }
            }
            catch (Exception ex)
            {
                // Query and save failures are reported here, and focus goes back to the
                // postal-code field so the user can correct it.
                ControlUtils.ShowApplicationError(ex);
                txtCep.Focus();
            }
        }

        /// <summary>
        /// Acts only when the incoming address is the default. Every live row is then deserialized,
        /// its Padrao is set to false, and it is written back by primary key. Because this runs
        /// before the new row is added, the new row keeps its flag. Rows marked deleted are not
        /// touched.
        /// </summary>
        public void BeforeAddGrid(IEntity entity)
        {
            PessoaEnderecoVO endereco = (PessoaEnderecoVO) entity;

            if (!endereco.Padrao)
                return;

            // Works on a list of the live rows taken before any update, so the loop covers the
            // rows as they were when it started.
            var entitySerializableObjectCollection = EntitySerializedCollection.Where(x => !x.IsDeleted).ToList();
            for (var i = 0; i < entitySerializableObjectCollection.Count; i++)
            {
                var entitySerializableObject = entitySerializableObjectCollection[i];
                PessoaEnderecoVO entityGrid = Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectDeserialize<PessoaEnderecoVO>(entitySerializableObject);

                entityGrid.Padrao = false;
                this.EntityGridUnpersistent.UpdateGrid(entitySerializableObject.PrimaryKey, entityGrid);
            }
        }

        /// <summary>
        /// Checks the default-address rule over the live rows. No rows is a failure, and exactly
        /// one row is made the default without asking. With two or more, exactly one must already
        /// be the default. TabIndex is 2 in every result, and Message is set only on failure.
        /// </summary>
        public HasPadraoResult HasEnderecoPadrao()
        {
            // Only rows not marked deleted are counted, so a person whose only address was deleted
            // fails the empty check.
            var liveCollection = EntitySerializedCollection.Where(x => !x.IsDeleted).ToList();
            int totalCount = liveCollection.Count;
            PessoaEnderecoVO endereco = new PessoaEnderecoVO();
            HasPadraoResult result = new HasPadraoResult();
            // Success starts true, and only the failing branches below reset it.
            result.TabIndex = 2;
            result.Success = true;
            //Caso não haja nenhum endereço.
            if (totalCount == 0)
            {
                result.Message = "É obrigatório cadastrar um endereço.";
                result.Success = false;
            }
            //Caso haja apenas um endereço, o mesmo será transformado em padrão.
            else if (totalCount == 1)
            {
                // The flag is written straight into the serialized row through SetField, with no
                // deserialization, and the result stays successful.
                liveCollection[0].SetField(() => endereco.Padrao, true);
            }
            //Caso haja mais de um endereço, será necessário que o usuário selecione na grid um e o defina como padrão.
            else if (totalCount > 1)
            {
                // Rows are deserialized only in this branch, to read each Padrao. For example,
                // three rows with two defaults gives enderecosPadrao.Count 2, so the second
                // message is used and Success is false.
                List<PessoaEnderecoVO> enderecos = liveCollection.Select(x => Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectDeserialize<PessoaEnderecoVO>(x)).ToList();
                List<PessoaEnderecoVO> enderecosPadrao = enderecos.FindAll(x => x.Padrao);
                if (enderecosPadrao.Count == 0)
                {
                    result.Message = "É nessessário definir um endereço como padrão.";
                    result.Success = false;
                }

                if (enderecosPadrao.Count > 1)
                {
                    result.Message = "Defina apenas um endereço como padrão.";
                    result.Success = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Reloads the grid's entities with the configuration already held by the grid.
        /// </summary>
        public void LoadEnderecos()
        {
            EntityGridUnpersistent.LoadEntities(EntityGridUnpersistent.Configure);
        }

        /// <summary>
        /// Turns query results into grid rows. For each reference it looks up by id when one is
        /// given, and otherwise by name. Municipality, country and address type stay null when not
        /// found, but a named neighbourhood is created.
        /// </summary>
        public void FillConsultaPessoaEndereco(List<PessoaEnderecoResult> pessoaEnderecoResult)
        {
            int incrementoEntityId = 0;
            foreach (PessoaEnderecoResult pessoaEndereco in pessoaEnderecoResult)
            {
                // The temporary row id joins the time as HHmmss with a counter that restarts at 0
                // on each call. At 14:05:09 the first row gets 1405090 and the twelfth gets
                // 14050911.
                double entityId = ConvertibleUtils.ToDouble(string.Format("{0}{1}", DateTime.Now.ToString("HHmmss"), incrementoEntityId++));

                MunicipioVO municipio = new MunicipioVO();

                DetachedCriteria criteria;

                if (pessoaEndereco.MunicipioId.HasValue)
                {
                    criteria = DetachedCriteria.New(() => municipio.Id == pessoaEndereco.MunicipioId);
                }
                else
                {
                    // Without an id, the municipality must match both its name and the state
                    // abbreviation from the result.
                    criteria = DetachedCriteria.New(() => municipio.Nome == pessoaEndereco.MunicipioNome,
                                                             () => municipio.Sigla == pessoaEndereco.UfSigla);
                }

                // Only the default text columns are loaded, and FirstOrDefault yields null when
                // the criteria match nothing.
                municipio = EntityUtils.GetAll(municipio, municipio.DefaultTextExpressions, criteria).FirstOrDefault();

                PaisVO pais = new PaisVO();

                if (pessoaEndereco.PaisId.HasValue)
                {
                    criteria = DetachedCriteria.New(() => pais.Id == pessoaEndereco.PaisId);
                }
                else
                {
                    criteria = DetachedCriteria.New(() => pais.Nome == pessoaEndereco.PaisNome);
                }

                pais = EntityUtils.GetAll(pais, pais.DefaultTextExpressions, criteria).FirstOrDefault();

                BairroVO bairro = new BairroVO();

                if (pessoaEndereco.BairroId.HasValue)
                {
                    criteria = DetachedCriteria.New(() => bairro.Id == pessoaEndereco.BairroId);
                }
                else
                {
                    criteria = DetachedCriteria.New(() => bairro.Nome == pessoaEndereco.BairroNome);
                }

                bairro = EntityUtils.GetAll(bairro, bairro.DefaultTextExpressions, criteria).FirstOrDefault();

                // An unmatched neighbourhood is created and saved at once, including when the
                // result carries an id that was not found, provided a name is present; otherwise
                // the address is added with no neighbourhood.
                if (bairro == null && !string.IsNullOrWhiteSpace(pessoaEndereco.BairroNome))
                {
                    bairro = new BairroVO()
                    {
                        Nome = pessoaEndereco.BairroNome
                    };

                    EntityUtils.SaveSingleOperation(bairro);
                }

                // Address type follows the same id-then-description lookup, with no record created
                // when nothing matches.
                PessoaEnderecoTipoVO enderecoTipo = new PessoaEnderecoTipoVO();

                if (pessoaEndereco.EnderecoTipoId.HasValue)
                {
                    criteria = DetachedCriteria.New(() => enderecoTipo.Id == pessoaEndereco.EnderecoTipoId);
                }
                else
                {
                    criteria = DetachedCriteria.New(() => enderecoTipo.Descricao == pessoaEndereco.EnderecoTipoDescricao);
                }

                enderecoTipo = EntityUtils.GetAll(enderecoTipo, enderecoTipo.DefaultTextExpressions, criteria).FirstOrDefault();

                PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
                // The generated id is set before AddGrid, which reads PrimaryKey as the row key.
                pessoaEnderecoVO.SetEntityId(entityId);
                // The postal code is stored as digits only, matching what BtnCep_Click sends to
                // the query.
                pessoaEnderecoVO.Cep = StringUtils.OnlyNumericChars(pessoaEndereco.Cep);
                pessoaEnderecoVO.Bairro = bairro;
                pessoaEnderecoVO.Descricao = pessoaEndereco.Logradouro;
                pessoaEnderecoVO.EnderecoTipo = enderecoTipo;
                pessoaEnderecoVO.Municipio = municipio;
                pessoaEnderecoVO.Pais = pais;
                pessoaEnderecoVO.Distrito = pessoaEndereco.Distrito;
                pessoaEnderecoVO.Numero = pessoaEndereco.Numero;
                pessoaEnderecoVO.Complemento = pessoaEndereco.Complemento;
                pessoaEnderecoVO.Padrao = pessoaEndereco.Padrao;

                // Called before each add, so a default result clears the flag on rows already in
                // the grid, including rows added earlier in this loop. If several results are
                // default, the last one added keeps the flag.
                BeforeAddGrid(pessoaEnderecoVO);
                EntityGridUnpersistent.AddGrid(pessoaEnderecoVO.PrimaryKey, pessoaEnderecoVO);
            }
        }

        #endregion
    }
    /// <summary>
    /// Outcome of HasEnderecoPadrao. Success tells the caller whether the address rule holds,
    /// Message holds the text to show on failure, and TabIndex is always 2.
    /// </summary>
    public class HasPadraoResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int TabIndex { get; set; }
    }
}
