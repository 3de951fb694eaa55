/*
 * Lets a user place product packagings into the cells of a grid whose columns and rows come from
 * one Grade record, starting from a chosen base packaging. The grade key arrives encrypted in the
 * query string and is kept in a hidden field, so postbacks can rebuild the grid. That key,
 * together with a base packaging id, feeds the pivot query that the grid runs. Double-clicking a
 * cell opens a window where the user picks an existing packaging or describes a new one. On
 * confirm, btnConfirmarEmbalagem_Click may ask a yes/no question before calling the direct methods
 * CadastrarNovaEmbalagem or ConfirmarEmbalagemExtern. The saves run inside an entity manager
 * transaction opened by the wrapper overloads, and the grid is reloaded from the same query
 * afterwards.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Business.Cadastros.Grade;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Grade
{
    public partial class FrmCad_GradeProdutoOperacao : WPGenerica
    {
        /// <summary>
        /// Dynamic T-SQL pivot that the grid runs. It first builds a comma list of the grade's
        /// active columns, each named "Descricao|cGradeColuna" and bracketed by QUOTENAME. It then
        /// pivots active lines against those columns, so the result has one row per line (Linha
        /// holds the line description) and one column per grade column. Each cell holds the id of
        /// the packaging linked to that column and line whose cProdutoEmbalagemGradeBase equals the
        /// base id. For example, columns P (id 1) and M (id 2) and a line Azul give one row Azul
        /// with columns "P|1" and "M|2". MAX keeps one id if several packagings match a cell.
        /// </summary>
        private const string SqlQueryGradeMontada = @"
                DECLARE @Grade INT = @cGrade;
				DECLARE @ProdutoEmbalagemBaseId INT = @cProdutoEmbalagemBaseId;
                DECLARE @Columns NVARCHAR(MAX);

                SET @Columns = STUFF((
                  SELECT ',' 
                    + QUOTENAME(GC.Descricao + '|' + CAST(GC.cGradeColuna AS VARCHAR))
                  FROM TbCad_GradeColuna GC
                  WHERE GC.cGrade = @Grade
						AND GC.IsInativo = 0
                  ORDER BY GC.cGradeColuna
                  FOR XML PATH('')
                ), 1, 1, '');

                DECLARE @Query AS NVARCHAR(MAX);

                SET @Query = 'SELECT * FROM (
				SELECT * FROM (
	                SELECT
		                GC.Descricao + ''|'' + CAST(GC.cGradeColuna AS VARCHAR) AS Coluna,
		                GL.Descricao AS Linha,
		                P.cProdutoEmbalagem AS Embalagem
	                FROM TbCad_GradeColuna AS GC
	                INNER JOIN TbCad_Grade G ON G.cGrade = GC.cGrade
	                INNER JOIN TbCad_GradeLinha AS GL ON GL.cGrade = G.cGrade
	                LEFT JOIN TbCad_ProdutoEmbalagem P ON P.cGradeColuna = GC.cGradeColuna AND P.cGradeLinha = GL.cGradeLinha AND P.cProdutoEmbalagemGradeBase = ' + CAST(@ProdutoEmbalagemBaseId AS VARCHAR) + '
	                WHERE
						GL.IsInativo = 0
						AND GC.IsInativo = 0
						AND G.IsInativo = 0
		                AND G.cGrade = ' + CAST(@Grade AS VARCHAR) + '
                ) AS Q
                PIVOT (
                    MAX(Embalagem)
                    FOR Coluna IN (' + @Columns + ') 
                ) AS PVT) AS QF
				ORDER BY QF.Linha';

                EXECUTE(@Query);";
        #region Propriedades

        public string PrimaryKey { get; set; }

        /// <summary>
        /// Filled by LoadGrade and read by CarregarGrade to show the grade code and description.
        /// </summary>
        protected GradeVO Grade { get; set; }

        /// <summary>
        /// Runs in PreInit, ahead of OnInit, where the grid gets its grade, query and renderer.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(Context);
        }

        #endregion

        #region Eventos da Página

        /// <summary>
        /// Runs on every request, postbacks included, so the grid already has its grade id and
        /// query when later events reload it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The value is null when the query string has no PrimaryKey, for example on postbacks
            // that do not repeat the URL parameters.
            string primaryKey = GetDecryptedQueryString(Request, "PrimaryKey");

            if (primaryKey != null)
            {
                // The key is only written when the hidden field is still empty, so a value that
                // already came back with the postback is kept.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue)))
                {
                    hiddenGradePrimaryKey.StatelessValue = primaryKey;
                }

                // The GradeVO is used only to turn the key string into a numeric Id for the grid;
                // nothing is loaded from the database here.
                GradeVO grade = new GradeVO();
                grade.SetPrimaryKey(primaryKey);
                gridGradeMontada.GradeId = grade.Id;
            }

            // The query text and the name of the client-side renderer function are reassigned on
            // each request rather than only on first load.
            gridGradeMontada.Query = SqlQueryGradeMontada;
            gridGradeMontada.RendererSimpleFn = "gradeCellRenderer";

            // On first load, an EmbalagemBase parameter preselects the base packaging. Only Id and
            // Descricao are loaded, which is enough to show it in the search field.
            if (!IsPostBack)
            {
                string embalagemBase = GetDecryptedQueryString(Request, "EmbalagemBase");

                if (!StringUtils.IsEmpty(embalagemBase))
                {
                    ProdutoEmbalagemVO produtoEmbalagemBase = new ProdutoEmbalagemVO();
                    produtoEmbalagemBase.SetPrimaryKey(embalagemBase);
                    produtoEmbalagemBase = EntityUtils.FillEntity(produtoEmbalagemBase, ExpressionList.New(() => produtoEmbalagemBase.Id, () => produtoEmbalagemBase.Descricao));
                    txtProdutoEmbalagemBase.SearchEntity(produtoEmbalagemBase);
                }
            }
        }

        /// <summary>
        /// Covers requests whose URL has no PrimaryKey by taking the grade from the hidden field,
        /// which OnInit filled on an earlier request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            string primaryKey = GetDecryptedQueryString(Request, "PrimaryKey");

            if (primaryKey == null && !StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue)))
            {
                primaryKey = (string)hiddenGradePrimaryKey.StatelessValue;

                GradeVO grade = new GradeVO();
                grade.SetPrimaryKey(primaryKey);
                gridGradeMontada.GradeId = grade.Id;
            }

            //Percorrendo o produto base da embalagem
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            // Handler subscriptions are not kept between requests, so both search fields are
            // rewired here on every load, postbacks included; otherwise their direct events would
            // have no server handler.
            this.txtProdutoEmbalagemBase.SetDataColumn(() => produtoEmbalagem);
            // Both Id and Ean are registered as unique keys of the base packaging search field.
            this.txtProdutoEmbalagemBase.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagemBase.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            this.txtProdutoEmbalagemBase.DefaultTextControl = this.txtProdutoEmbalagemBaseDescricao;
            this.txtProdutoEmbalagemBase.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagemBase.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagemBase.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Only the base field has a search-complete callback. Picking a base packaging
            // rebuilds the grid, because the grid cells depend on the base id.
            this.txtProdutoEmbalagemBase.AddSearchComplete(produtoEmbalagem, new Action<IEntity>(txtProdutoEmbalagemBase_SearchComplete));

            //Percorrendo a grade de embalagem
            this.txtProdutoEmbalagemGrade.SetDataColumn(() => produtoEmbalagem);
            this.txtProdutoEmbalagemGrade.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagemGrade.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            this.txtProdutoEmbalagemGrade.DefaultTextControl = this.txtProdutoEmbalagemGradeDescricao;
            this.txtProdutoEmbalagemGrade.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagemGrade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagemGrade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //DirectEvents
            btnConfirmar.DirectClick += btnConfirmar_Click;
            btnConfirmarEmbalagem.DirectEvents.Click.Event += btnConfirmarEmbalagem_Click;
            btnPreencherDescricaoNovaEmbalagem.DirectEvents.Click.Event += btnPreencherDescricaoNovaEmbalagem_Click;
            linkGeraNovoEAN.DirectClick += linkGeraNovoEAN_DirectClick;

            if (!IsPostBack)
            {
                // After the EAN is typed, focus moves to the confirm button.
                this.txtProdutoEmbalagemCadastroGradeEAN.NextComponentFocus = this.btnConfirmarEmbalagem;
                // The back button closes the containing parent control on the client, without a
                // server round trip.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // Client guard that runs before the server click. It stops when there is no base
                // packaging, and also when an existing packaging and a new description are both
                // filled, because only one of the two paths can apply. Any Before script the
                // button already had is appended as {3}, so it runs only after these checks pass.
                btnConfirmarEmbalagem.DirectEvents.Click.Before = string.Format(@"
                    if (!{0}.hasEntity()) {{
                        alert('É necessário preencher o produto base.');
                        return false;
                    }}

                    if ({1}.hasEntity() && !isEmpty({2}.getValue())) {{
                        {1}.el.dom.select();
                        unblockScreen();
                        el.enable();
                        alert('É necessário preencher apenas um dos campos.');
                        return false;
                    }}
                {3}",
                this.txtProdutoEmbalagemBase.ClientID, //0
                this.txtProdutoEmbalagemGrade.ClientID, //1
                this.txtProdutoEmbalagemCadastroGradeDescricao.ClientID, //2
                btnConfirmarEmbalagem.DirectEvents.Click.Before); //3

                // Cancel only hides the window on the client. Nothing already saved is undone.
                btnCancelarEmbalagem.Listeners.Click.Handler += string.Format(@"
                    {0}.hide();
                ", this.windowGradeEmbalagem.ClientID);

                #region Eventos do GridPanel da Grade

                // Client double-click handler. Column 0 holds the line label and is ignored. The
                // handler requires a base packaging, reads the clicked cell's packaging id and
                // passes it to the picker's DoSearch when present. It then resets the picker and
                // the new-packaging fields and opens the window, titled with the record id and the
                // column data index.
                gridGradeMontada.SetOnCellDblClick(@"
                    if (columnIndex == 0) {
                        return;
                    }

                    if (!" + this.txtProdutoEmbalagemBase.ClientID + @".hasEntity()) {
                        alert('É necessário preencher o produto base.');
                        return false;
                    }

                    record = item.getStore().getAt(rowIndex);
                    colName = item.getColumnModel().getDataIndex(columnIndex);
                    cellValue = record.get(colName);
                    
                    if (!isEmpty(cellValue)) {
                        " + this.txtProdutoEmbalagemGrade.ClientID + @".DoSearch(cellValue.toString());
                    }

                    " + this.txtProdutoEmbalagemGrade.ClientID + @".clearEntity();
                    " + this.txtProdutoEmbalagemGrade.ClientID + @".inputElement.val('');
                    " + this.txtProdutoEmbalagemCadastroGradeDescricao.ClientID + @".clear();
                    " + this.txtProdutoEmbalagemCadastroGradeEAN.ClientID + @".clear();

                    " + this.windowGradeEmbalagem.ClientID + @".setTitle('Escolha uma Embalagem para: ' + record.id + '/' + colName);
                    " + this.windowGradeEmbalagem.ClientID + @".show();
                ");

                #endregion

                // The grade header is loaded only on first load and only when a grade key is
                // known.
                string primaryKeyPreenchida = FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue);

                if (!StringUtils.IsEmpty(primaryKeyPreenchida))
                {
                    CarregarGrade();
                }
            }
        }

        /// <summary>
        /// Errors during the reload are shown as a plain message box instead of propagating out of
        /// the search callback.
        /// </summary>
        private void txtProdutoEmbalagemBase_SearchComplete(IEntity obj)
        {
            try
            {
                CarregarGradeMontada();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens its own transaction around the IEntityManager overload, which callers that already
        /// hold a manager use directly. Any failure rolls back and is rethrown.
        /// </summary>
        public void CarregarGradeMontada()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    CarregarGradeMontada(em);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Reloads the grid for the grade in the hidden field.
        /// GradeBusiness.CheckGradeLinhaColunaQtd runs first and may throw before the grid is
        /// touched.
        /// </summary>
        public void CarregarGradeMontada(IEntityManager em)
        {
            string primaryKey = FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue);
            GradeVO grade = new GradeVO();
            grade.SetPrimaryKey(primaryKey);
            GradeBusiness.CheckGradeLinhaColunaQtd(em, grade);

            // With no base packaging chosen, the grid's ProdutoEmbalagemBaseId keeps its previous
            // value.
            if (!StringUtils.IsEmpty(txtProdutoEmbalagemBase.TextFullKey))
            {
                var produtoEmbalagemBase = new ProdutoEmbalagemVO();
                produtoEmbalagemBase.SetPrimaryKey(txtProdutoEmbalagemBase.TextFullKey);

                // When the grid already has a non-zero base id, the chosen packaging's own id
                // replaces it. Otherwise that packaging's ProdutoEmbalagemGradeBase id is read
                // from the database. For example, on the first load, picking packaging 15 whose
                // grade base is 10 sets the grid to 10; a later pick of 15, with 10 already set,
                // sets it to 15.
                if (gridGradeMontada.ProdutoEmbalagemBaseId != null && gridGradeMontada.ProdutoEmbalagemBaseId != 0)
                {
                    gridGradeMontada.ProdutoEmbalagemBaseId = produtoEmbalagemBase.Id.ToDouble();
                }
                else
                {
                    produtoEmbalagemBase = EntityUtils.GetEntityByCriteria(em, produtoEmbalagemBase, ExpressionList.New(() => produtoEmbalagemBase.ProdutoEmbalagemGradeBase.Id), 
                        DetachedCriteria.New(() => produtoEmbalagemBase.Id == produtoEmbalagemBase.Id));
                    gridGradeMontada.ProdutoEmbalagemBaseId = (produtoEmbalagemBase.ProdutoEmbalagemGradeBase?.Id).ToDouble();
                }
            }

            gridGradeMontada.CarregarGradeMontada(em, grade.Id);
        }

        /// <summary>
        /// Builds a candidate EAN. The last 9 characters of the current tick count seed Random; for
        /// instance, ticks ending in 123456789 give seed 123456789. The next random integer is
        /// passed through StrMaxPadLeft with width 9 and a space pad, then handed with "999" to
        /// EanUtils.GerarNovoEanValido.
        /// </summary>
        protected void linkGeraNovoEAN_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var dataHoraAtual = DateTime.Now;
                var dataHoraAtualLong = FormaterUtils.FormatString(dataHoraAtual.Ticks);
                var r9Data = dataHoraAtualLong.Right(9).ToInteger();
                var random = new Random(r9Data);
                string randomNumber = random.Next().FormatString().StrMaxPadLeft(9, ' ');
                this.txtProdutoEmbalagemCadastroGradeEAN.Text = EanUtils.GerarNovoEanValido(randomNumber, "999");
                this.txtProdutoEmbalagemCadastroGradeEAN.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Transaction wrapper for the validating overload below; callers inside an existing
        /// transaction use that overload directly.
        /// </summary>
        private void ValidarColunaLinha(out GradeVO grade, out GradeColunaVO gradeColuna, out GradeLinhaVO gradeLinha)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ValidarColunaLinha(em, out grade, out gradeColuna, out gradeLinha);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Resolves the selected cell to database rows. The cell's Name is parsed as a GradeColuna
        /// id, and its RecordID is matched against GradeLinha.Descricao. Both lookups are
        /// restricted to the grade in the hidden field, and each throws when no row matches.
        /// </summary>
        private void ValidarColunaLinha(IEntityManager em, out GradeVO grade, out GradeColunaVO gradeColuna, out GradeLinhaVO gradeLinha)
        {
            //Carregando a grade
            string primaryKey = FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue);

            grade = new GradeVO();
            grade.SetPrimaryKey(primaryKey);

            // C# does not let lambdas capture out parameters, so the criteria below use this local
            // copy of grade.
            var gradeIntern = grade;

            CellSelectionModel csm = (CellSelectionModel)gridGradeMontada.SelectionModel.Primary;
            double coluna = csm.SelectedCell.Name.ToDouble();
            string linha = csm.SelectedCell.RecordID;

            //Validando coluna e linha
            GradeColunaVO gradeColunaVO = new GradeColunaVO();
            gradeColuna = EntityUtils.GetEntityByCriteria(em, gradeColunaVO, ExpressionList.New(() => gradeColunaVO.Id, () => gradeColunaVO.Descricao),
                DetachedCriteria.New(() => gradeColunaVO.Grade.Id == gradeIntern.Id, () => gradeColunaVO.Id == coluna));

            if (gradeColuna == null)
            {
                throw new Exception("A Coluna da Grade é inválida.");
            }

            GradeLinhaVO gradeLinhaVO = new GradeLinhaVO();
            gradeLinha = EntityUtils.GetEntityByCriteria(em, gradeLinhaVO, ExpressionList.New(() => gradeLinhaVO.Id, () => gradeLinhaVO.Descricao),
                DetachedCriteria.New(() => gradeLinhaVO.Grade.Id == gradeIntern.Id, () => gradeLinhaVO.Descricao == linha));

            if (gradeLinha == null)
            {
                throw new Exception("A Linha da Grade é inválida.");
            }
        }

        /// <summary>
        /// Fills in a suggested description for a new packaging. The suggestion is the product's
        /// sales description (or plain description when that is null), then " - ", then
        /// line/column. A base product "Camiseta" in line Azul, column M gives "Camiseta - Azul/M".
        /// </summary>
        private void btnPreencherDescricaoNovaEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagemBase = new ProdutoEmbalagemVO();
                produtoEmbalagemBase = this.txtProdutoEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemBase.Id,
                    () => produtoEmbalagemBase.Produto.Descricao,
                    () => produtoEmbalagemBase.Produto.DescricaoVenda));

                if (produtoEmbalagemBase == null)
                {
                    throw new Exception("É necessário preencher a Embalagem Base para cadastrar uma Nova Embalagem.");
                }

                GradeVO grade;
                GradeColunaVO gradeColuna;
                GradeLinhaVO gradeLinha;
                // Throws when the selected cell does not belong to the grade, so no suggestion is
                // written for an invalid cell.
                ValidarColunaLinha(out grade, out gradeColuna, out gradeLinha);

                //Definindo a descrição sugerida
                this.txtProdutoEmbalagemGrade.ClearTexts();
                this.txtProdutoEmbalagemCadastroGradeDescricao.SetTextValue((produtoEmbalagemBase.Produto.DescricaoVenda ?? produtoEmbalagemBase.Produto.Descricao) + " - " + gradeLinha.Descricao + "/" + gradeColuna.Descricao);
                this.txtProdutoEmbalagemCadastroGradeDescricao.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Chooses between creating a new packaging and placing an existing one. When the cell is
        /// already occupied, or the chosen packaging already sits in some grade, it asks a yes/no
        /// question whose answer arrives later through a direct method. Otherwise it calls the save
        /// directly.
        /// </summary>
        private void btnConfirmarEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                produtoEmbalagem = this.txtProdutoEmbalagemGrade.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id,
                    () => produtoEmbalagem.GradeColuna.Id,
                    () => produtoEmbalagem.GradeColuna.Descricao,
                    () => produtoEmbalagem.GradeColuna.Grade.Id, 
                    () => produtoEmbalagem.GradeColuna.Grade.Descricao,
                    () => produtoEmbalagem.GradeLinha.Id,
                    () => produtoEmbalagem.GradeLinha.Descricao));

                CellSelectionModel csm = (CellSelectionModel)gridGradeMontada.SelectionModel.Primary;
                string coluna = csm.SelectedCell.Name;
                string linha = csm.SelectedCell.RecordID;
                string cellValue = csm.SelectedCell.Value;

                // New packaging is intended when no existing packaging is picked but a description
                // was typed. With both empty, the else branch runs with a null packaging.
                bool vaiCadastrarNovaEmbalagem = StringUtils.IsEmpty(txtProdutoEmbalagemGrade.TextFullKey) && !StringUtils.IsEmpty(this.txtProdutoEmbalagemCadastroGradeDescricao.Text);

                if (vaiCadastrarNovaEmbalagem)
                {
                    // A non-empty cell value is the id of the packaging currently occupying the
                    // cell, so a confirmation is requested before replacing it.
                    if (!StringUtils.IsEmpty(cellValue))
                    {
                        MessageUtils.ConfirmYesNo("Confirmar",
                            "Este item da Grade (" + linha + "/" + coluna + ") já esta ocupado pela Embalagem[" + cellValue + "].<br/>Deseja realmente cadastar uma nova Embalagem substituindo a atual?",
                            CadastrarNovaEmbalagem);
                    }
                    else
                    {
                        // An empty cell needs no confirmation, so creation runs at once with
                        // isConfirm set to true.
                        CadastrarNovaEmbalagem(true);
                        return;
                    }
                }
                else
                {
                    var grade = produtoEmbalagem?.GradeColuna?.Grade;
                    // Confirmation is asked only when the picked packaging is not the one already
                    // in the cell and it already has a grade column. Re-confirming the same
                    // packaging in its own cell skips the dialog.
                    if (produtoEmbalagem?.Id != cellValue.ToDouble() && grade != null)
                    {
                        MessageUtils.ConfirmYesNo("Confirmar",
                            string.Format("Esta Embalagem[{0}] já possui uma Grade[{1} - {2}] ({3}/{4}).<br/>Deseja realmente confirmar esta alteração?",
                            produtoEmbalagem.Id, grade.Id, grade.Descricao, produtoEmbalagem.GradeLinha.Descricao, produtoEmbalagem.GradeColuna.Descricao),
                            ConfirmarEmbalagemExtern);
                        return;
                    }
                    else
                    {
                        ConfirmarEmbalagem();
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Exposed as a direct method so the yes/no dialog can call it. isConfirm false means the
        /// user answered no, and nothing happens.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Grade", ShowMask = true)]
        public void CadastrarNovaEmbalagem(bool isConfirm)
        {
            try
            {
                if (!isConfirm)
                {
                    return;
                }

                string descricao = this.txtProdutoEmbalagemCadastroGradeDescricao.Text;
                string ean = this.txtProdutoEmbalagemCadastroGradeEAN.Text;

                // The EAN is checked before any database work. The field gets focus so the user
                // can correct it after the error message.
                if (StringUtils.IsEmpty(ean) || !EanUtils.ValidarEan(ean))
                {
                    this.txtProdutoEmbalagemCadastroGradeEAN.Focus();
                    throw new Exception("É necessário preencher um EAN válido.");
                }

                // The full base packaging, its product and its price formation for the company's
                // default price table are read here, before the transaction opens. Their in-memory
                // objects are then reused as templates for the new rows.
                ProdutoEmbalagemVO produtoEmbalagemBase = new ProdutoEmbalagemVO();
                produtoEmbalagemBase = this.txtProdutoEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemBase));

                if (produtoEmbalagemBase == null)
                {
                    throw new Exception("É necessário preencher a Embalagem Base para cadastrar uma Nova Embalagem.");
                }

                ProdutoVO produtoBase = new ProdutoVO();
                produtoBase = EntityUtils.GetEntityByCriteria(produtoBase, ExpressionList.New(() => produtoBase), DetachedCriteria.New(() => produtoBase.Id == produtoEmbalagemBase.Produto.Id));

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                FormacaoPrecoVO formacaoPrecoBase = new FormacaoPrecoVO();
                formacaoPrecoBase = EntityUtils.GetEntityByCriteria(formacaoPrecoBase, ExpressionList.New(() => formacaoPrecoBase),
                    DetachedCriteria.New(() => formacaoPrecoBase.ProdutoEmbalagem.Id == produtoEmbalagemBase.Id,
                                         () => formacaoPrecoBase.TabelaPreco.Id == tabelaPreco.Id));

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        #region Implementação do cadastro de produto e embalagens

                        //Obtendo o usuário logado
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                        //Cadastrar o produto novo
                        ProdutoVO produto = produtoBase;
                        // The base product object is turned into the new product. After
                        // MakeUnloaded, identity, inactivation and taxable-unit fields are reset
                        // so the copy does not carry them over from the base product.
                        produto.MakeUnloaded();
                        produto.Id = null; //Para poder inserir como um produto novo
                        produto.Descricao = descricao;
                        produto.FichaTecnicaProducao = null; //(ficha_producao) - adicionado aqui para resolver o problema de chave duplicada por causa da ficha_tecnica_producao_app.
                        produto.DataAlteracao = null;
                        produto.DataInativo = null;
                        produto.UsuarioInativo = null;
                        produto.EanUnidadeTributavel = null;
                        produto.PrecoCompraUnidadeTributavel = 0;
                        produto.ProdutoEmbalagemTributavel = null;
                        produto.QtdeEmbalagemTributavel = 1;
                        produto.RegraTributariaUnidadeTributavel = null;
                        produto.IsCadastradoImportacaoXml = false;
                        produto.Ativo = true;

                        em.Save(produto);

                        //Cadastrar a nova embalagem
                        ProdutoEmbalagemVO pe = produtoEmbalagemBase;
                        pe.MakeUnloaded();
                        pe.Id = null; //Para poder inserir como uma nova embalagem
                        pe.Produto = produto;
                        pe.Descricao = descricao;
                        pe.Ean = ean;
                        pe.DataGrade = DateTime.Now;
                        pe.UsuarioGrade = usuario;
                        pe.IsTributavel = true;
                        pe.DataInativo = null;
                        pe.UsuarioInativo = null;
                        pe.IsInativo = false;

                        em.Save(pe);

                        //Cadastrar a formacao de preco copiada da embalagem base
                        if (formacaoPrecoBase != null)
                        {
                            formacaoPrecoBase.MakeUnloaded();
                            formacaoPrecoBase.ProdutoEmbalagem = pe;
                            em.Save(formacaoPrecoBase);
                        }

                        //Cadastrar o Estoque inicial
                        EstoqueBusiness.CadastrarEstoqueInicial(em, pe);

                        //Realizar operação deste processo em operação log
                        WMCadastroOperacao.SaveOperacaoLog(em, empresa, usuario, produto, MenuId.ToInteger(), OperacaoTipoEnum.Incluir);

                        //Atualizando unidade tributável do produto redirecionado
                        ProdutoBusiness.AtualizarUnidadeTributavelProdutos(em);

                        // Passing pe makes ConfirmarEmbalagem place the new packaging in the
                        // selected cell without reading the picker. Because it shares this
                        // transaction, a failure there also rolls back the new product, packaging,
                        // price and stock.
                        ConfirmarEmbalagem(em, pe);

                        #endregion

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The window is hidden only after a successful commit; on error it stays open with
                // the message.
                windowGradeEmbalagem.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Direct-method target of the confirmation in btnConfirmarEmbalagem_Click; a "no" answer
        /// does nothing.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Grade", ShowMask = true)]
        public void ConfirmarEmbalagemExtern(bool isConfirm)
        {
            if (isConfirm)
            {
                ConfirmarEmbalagem();
            }
        }

        /// <summary>
        /// Transaction wrapper that shows errors to the user instead of rethrowing.
        /// CadastrarNovaEmbalagem calls the IEntityManager overload instead, so failures reach its
        /// rollback.
        /// </summary>
        public void ConfirmarEmbalagem(ProdutoEmbalagemVO produtoEmbalagemASerConfigurada = null)
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        ConfirmarEmbalagem(em, produtoEmbalagemASerConfigurada);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Places a packaging into the selected cell. Steps: resolve the base packaging, pick the
        /// target packaging, check the cell, clear the cell's previous occupant, save the grid
        /// links of the target, then reload the grid in the same transaction.
        /// </summary>
        public void ConfirmarEmbalagem(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagemASerConfigurada = null)
        {
            try
            {
                //Validando a primeira embalagem a ser escolhida
                ProdutoEmbalagemVO produtoEmbalagemBase = new ProdutoEmbalagemVO();
                produtoEmbalagemBase = this.txtProdutoEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(em, ExpressionList.NewArray(
                    () => produtoEmbalagemBase.Id,
                    () => produtoEmbalagemBase.Descricao,
                    () => produtoEmbalagemBase.GradeColuna.Id,
                    () => produtoEmbalagemBase.GradeLinha.Id,
                    () => produtoEmbalagemBase.ProdutoEmbalagemGradeBase.Id));

                if (produtoEmbalagemBase == null)
                {
                    throw new Exception("É necessário preencher a Embalagem Base.");
                }

                //Caso a embalagem informada aponte para outra embalagem base da grade, busca essa embalagem base da base de dados.
                if (produtoEmbalagemBase.ProdutoEmbalagemGradeBase != null && produtoEmbalagemBase.ProdutoEmbalagemGradeBase.Id != produtoEmbalagemBase.Id)
                {
                    produtoEmbalagemBase = EntityUtils.GetEntityByCriteria(em, produtoEmbalagemBase, ExpressionList.New(() => produtoEmbalagemBase.Id,
                        () => produtoEmbalagemBase.Descricao,
                        () => produtoEmbalagemBase.GradeColuna.Id,
                        () => produtoEmbalagemBase.GradeLinha.Id,
                        () => produtoEmbalagemBase.ProdutoEmbalagemGradeBase.Id),
                        DetachedCriteria.New(() => produtoEmbalagemBase.Id == produtoEmbalagemBase.ProdutoEmbalagemGradeBase.Id));
                }

                var produtoEmbalagem = new ProdutoEmbalagemVO();
                // An explicit argument (a newly created packaging) wins over the picker field.
                produtoEmbalagem = produtoEmbalagemASerConfigurada ?? this.txtProdutoEmbalagemGrade.GetEntity<ProdutoEmbalagemVO>(em, ExpressionList.NewArray(() => produtoEmbalagem.Id, 
                    () => produtoEmbalagem.Descricao,
                    () => produtoEmbalagem.GradeColuna.Id,
                    () => produtoEmbalagem.GradeColuna.Descricao,
                    () => produtoEmbalagem.GradeColuna.Grade.Id,
                    () => produtoEmbalagem.GradeColuna.Grade.Descricao,
                    () => produtoEmbalagem.GradeLinha.Id,
                    () => produtoEmbalagem.GradeLinha.Descricao));

                // Unless the target is the base packaging itself, the base must already have a
                // column, so the base is always the first packaging placed in a grade.
                if (!(produtoEmbalagemBase.Id == produtoEmbalagem?.Id))
                {
                    if (produtoEmbalagemBase.GradeColuna == null)
                    {
                        throw new Exception(string.Format("A Embalagem Base [{0:0} - {1}] precisa ser a primeira a ser configurada na Grade.", produtoEmbalagemBase.Id, produtoEmbalagemBase.Descricao));
                    }
                }


                GradeVO grade;
                GradeColunaVO gradeColuna;
                GradeLinhaVO gradeLinha;
                ValidarColunaLinha(em, out grade, out gradeColuna, out gradeLinha);

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                #region Implementação do cadastro da embalagem na grade

                // A null target is replaced by a new, empty VO. The IsLoaded check below then
                // decides whether a save happens, so a confirm with no packaging only clears the
                // cell.
                if (produtoEmbalagem == null)
                {
                    produtoEmbalagem = new ProdutoEmbalagemVO();
                }

                //Limpar embalagem anterior da grade. Pegar celula clicada e buscar o ID aqui para inserir nessa função a embalagem anteior desse cadastro.
                CellSelectionModel csm = (CellSelectionModel)gridGradeMontada.SelectionModel.Primary;
                string cellValue = csm.SelectedCell.Value;

                //Se for vazio, o usuário clicou em uma célula vazia.
                if (!StringUtils.IsEmpty(cellValue))
                {
                    ProdutoEmbalagemVO pe = new ProdutoEmbalagemVO();
                    pe.SetEntityId(cellValue.ToInteger());
                    GradeBusiness.LimparGradeEmbalagemAnterior(em, usuario, pe, gradeColuna, gradeLinha);
                }

                if (produtoEmbalagem != null && produtoEmbalagem.IsLoaded)
                {
                    produtoEmbalagem.ProdutoEmbalagemGradeBase = produtoEmbalagemBase;
                    produtoEmbalagem.GradeColuna = gradeColuna;
                    produtoEmbalagem.GradeLinha = gradeLinha;
                    produtoEmbalagem.DataGrade = DateTime.Now;
                    produtoEmbalagem.UsuarioGrade = usuario;
                    // Only the five grid-related properties are listed for the save, so other
                    // packaging fields are left as they are in the database.
                    em.Save(produtoEmbalagem,
                        () => produtoEmbalagem.ProdutoEmbalagemGradeBase,
                        () => produtoEmbalagem.GradeColuna,
                        () => produtoEmbalagem.GradeLinha,
                        () => produtoEmbalagem.DataGrade,
                        () => produtoEmbalagem.UsuarioGrade);

                    // When the cell just replaced held the packaging shown in the base field, and
                    // that field does not already show the resolved base, the field is switched to
                    // the new packaging without running a new search.
                    if (this.txtProdutoEmbalagemBase.DefaultId != produtoEmbalagemBase.Id.FormatString() &&
                        cellValue == this.txtProdutoEmbalagemBase.DefaultId)
                    {
                        this.txtProdutoEmbalagemBase.SearchEntityWithoutSearch(produtoEmbalagem);
                    }
                }

                // The reload uses the same manager, so the grid reflects the uncommitted changes
                // of this transaction.
                CarregarGradeMontada(em);

                //fecha a janela referente ao cadastro da embalagem na grade
                windowGradeEmbalagem.Hide();

                #endregion
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Implementação das funções de consulta

        /// <summary>
        /// Query-string values are encrypted; a missing key returns null without calling Decrypt.
        /// </summary>
        private string GetDecryptedQueryString(HttpRequest request, string key)
        {
            string encrypted = request.QueryString[key];
            return encrypted != null ? EncryptUtils.Decrypt(encrypted) : encrypted;
        }

        #endregion

        #region Implementação das funções de carregamento de formulário

        /// <summary>
        /// Loads Id, Descricao, Coluna and Linha of the grade and writes the entity's PrimaryKey
        /// back into the hidden field. Later requests then read the key in the entity's own format.
        /// </summary>
        private void LoadGrade()
        {
            string primaryKey = FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue);
            GradeVO grade = new GradeVO();
            this.Grade = EntityUtils.FillEntity(grade, primaryKey, ExpressionList.New(() => grade.Id, () => grade.Descricao,
                () => grade.Coluna, () => grade.Linha));

            hiddenGradePrimaryKey.StatelessValue = this.Grade.PrimaryKey;
        }

        /// <summary>
        /// Requires the hidden field to hold a grade key; Page_Load calls it only in that case.
        /// </summary>
        private void CarregarGrade()
        {
            LoadGrade();
            txtCodigo.SetValue(this.Grade.Id);
            txtDescricao.SetValue(this.Grade.Descricao);
        }

        #endregion

        #region Evento de click;

        /// <summary>
        /// Saves nothing, because each cell change is committed when it is confirmed. The button
        /// only reports success and closes the parent control.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.ShowMessageBox("Grade configurada com sucesso.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Gives the page the master page typed as WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
        #endregion
    }
}
