/*
 * Confirms a supplier invoice and filters the grids that show its products and fuel distribution.
 * btnConfirmar_Click reloads the invoice from the key in hiddenNotaPrimaryKey and opens a
 * transaction. It runs the checks (header, pending unregistered items, product count and an
 * optional fuel distribution check), copies form values and recipient, issuer and carrier
 * snapshots onto the invoice, marks it Gerada and saves. Any exception rolls back and shows its
 * message. The grid prefilter handlers rebuild primary keys from hidden fields so each grid lists
 * only rows of the current invoice or item. NotaFiscalFornecedor is shared page state that both
 * paths overwrite.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Transportadora.Views;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
	public partial class FrmNotaFiscalFornecedorOperacao : Gui.Web.Pages.WPGenerica
	{
        /// <summary>
        /// Finds every distribution view row of the current invoice by its five-part key (company,
        /// person, model, series, number), loading only product id, description and the two
        /// quantities. It uses the caller's entity manager, so when called from btnConfirmar_Click
        /// it reads inside the confirmation transaction. The invoice must already be loaded in
        /// NotaFiscalFornecedor.
        /// </summary>
        public void ValidarFornecedorItemCombustivel(Veltatec.Data.Framework.Manager.IEntityManager em)
        {
            var notaFiscalFornecedorItemDistribuicaoVW = new NotaFiscalFornecedorItemDistribuicaoVW();
            var notaFiscalFornecedorItemDistribuicaoVWList = em.GetAllList(notaFiscalFornecedorItemDistribuicaoVW,
                ExpressionList.New(
                () => notaFiscalFornecedorItemDistribuicaoVW.ProdutoEmbalagem.Produto.Id,
				() => notaFiscalFornecedorItemDistribuicaoVW.ProdutoEmbalagem.Produto.Descricao,
                () => notaFiscalFornecedorItemDistribuicaoVW.QuantidadeRestante,
                () => notaFiscalFornecedorItemDistribuicaoVW.QuantidadeDistribuida),
                EntityUtils.GetCriteria(
                () => notaFiscalFornecedorItemDistribuicaoVW.NotaFiscalFornecedor.Empresa.Id == this.NotaFiscalFornecedor.Empresa.Id,
                () => notaFiscalFornecedorItemDistribuicaoVW.NotaFiscalFornecedor.Pessoa.Id == this.NotaFiscalFornecedor.Pessoa.Id,
                () => notaFiscalFornecedorItemDistribuicaoVW.NotaFiscalFornecedor.Modelo.Id == this.NotaFiscalFornecedor.Modelo.Id,
                () => notaFiscalFornecedorItemDistribuicaoVW.NotaFiscalFornecedor.Serie == this.NotaFiscalFornecedor.Serie,
                () => notaFiscalFornecedorItemDistribuicaoVW.NotaFiscalFornecedor.Numero == this.NotaFiscalFornecedor.Numero)
                );

            // Stops at the first item with quantity left, so the message names only that item. If
            // no rows match, nothing is thrown.
            foreach (NotaFiscalFornecedorItemDistribuicaoVW item in notaFiscalFornecedorItemDistribuicaoVWList)
            {
                // Only a strictly positive remainder fails. For example, remaining 2000 with 3000
                // distributed throws, while a remainder of 0 or below passes.
                if (item.QuantidadeRestante > 0)
                {
                    throw new Exception(string.Format("O Item [{0} - {1}] não teve seu combustível totalmente distribuído.\nTotal Distribuído: {2}.\nTotal Restante: {3}.",
                        item.ProdutoEmbalagem.Produto.Id,
                        item.ProdutoEmbalagem.Produto.Descricao,
                        FormaterUtils.FormatDecimalFlex(item.QuantidadeDistribuida),
                        FormaterUtils.FormatDecimalFlex(item.QuantidadeRestante)));
                }
            }
        }

        /// <summary>
        /// The flag is inverted for Disabled: EnablePanels(true) enables the products, pending
        /// products and carrier panels, and EnablePanels(false) disables all three.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlProdutos.Disabled = !value;
            pnlProdutosPendentes.Disabled = !value;
            pnlTransportadora.Disabled = !value;
        }
        		
		/// <summary>
		/// Every failure, whether a validation throw, a database error or a rollback, ends in the
		/// outer catch and is shown as a message box. The page stays open on failure and closes its
		/// parent control only on success.
		/// </summary>
		public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				// An empty key throws before any database work or transaction is opened.
				if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
				{
					throw new Exception("Nota fiscal não iniciada.");
				}

				// Reloads the invoice for the key. gridProdutos_PrepareGridFilters may have left
				// NotaFiscalFornecedor as an instance built only from the key.
				this.LoadNotaFiscal(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
			
				using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						// All queries below, the fuel check and the final save share this
						// transaction. The inner catch rolls back and rethrows, so a failed check
						// saves nothing.
						em.BeginTransaction();
						
						// Validações
						PessoaVO emitentePessoa;
						NotaFiscalModeloVO modelo;
						string serie;
						string numero;
                        Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO cfop;
						// Of the values ValidarNotaFiscal returns, emitentePessoa and cfop are
						// copied onto the invoice further down.
						this.ValidarNotaFiscal(out emitentePessoa, out modelo, out serie, out numero, out cfop);

                        // Validar se não existe produtos não cadastrados.
                        var notaFiscalFornecedorItemNaoCadastradoVO = new NotaFiscalFornecedorItemNaoCadastradoVO();
                        // Only Id is loaded because only the row count is checked. The criteria
                        // use the same five-part invoice key as the fuel check.
                        var notaFiscalFornecedorItemNaoCadastradoVOList = em.GetAllList(notaFiscalFornecedorItemNaoCadastradoVO,
                        ExpressionList.New(
                        () => notaFiscalFornecedorItemNaoCadastradoVO.Id),
                        EntityUtils.GetCriteria(
                        () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Empresa.Id == this.NotaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Pessoa.Id == this.NotaFiscalFornecedor.Pessoa.Id,
                        () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Modelo.Id == this.NotaFiscalFornecedor.Modelo.Id,
                        () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Serie == this.NotaFiscalFornecedor.Serie,
                        () => notaFiscalFornecedorItemNaoCadastradoVO.NotaFiscalFornecedor.Numero == this.NotaFiscalFornecedor.Numero)
                        );

                        // Even one pending unregistered item blocks the confirmation.
                        if (notaFiscalFornecedorItemNaoCadastradoVOList.Count > 0)
                        {
                            throw new Exception("Não é possível concluir uma nota fiscal com produtos não cadastrados pendentes.");
                        }

						// Recalcula Totais
						this.CalcularTotais(this.NotaFiscalFornecedor);
						            
						// Valida se há produtos lançados na nota fiscal
						if (NotaFiscalFornecedorBusiness.GetProdutosCount(this.NotaFiscalFornecedor) == 0)
						{
						    // Totals are recalculated before this check, and the invoice is
						    // rejected when GetProdutosCount returns zero.
						    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
						}

                        // The fuel distribution check runs only when the company's EFD preference
                        // enables it. It comes after the product count check, so an invoice
                        // without products fails with that message first.
                        if (PreferenciaEmpresaEFDBusiness.IsNotaFiscalFornecedorValidarDistribuicaoCombustivel(this.NotaFiscalFornecedor.Empresa))
                        {
                            ValidarFornecedorItemCombustivel(em);
                        }

						// Seta informações na nota fiscal
						this.NotaFiscalFornecedor.Chave = txtChave.Text;
                        // The CFOP comes from ValidarNotaFiscal, not straight from a form control.
                        this.NotaFiscalFornecedor.Cfop = cfop;
						// Dates and the departure time are converted from the form controls at
						// save time, overwriting whatever the loaded invoice held.
						this.NotaFiscalFornecedor.DataEmissao = ConvertibleUtils.ToDateTime(UserControlsExtension.GetDateTime(txtDataEmissao));
						this.NotaFiscalFornecedor.DataLancamento = ConvertibleUtils.ToDateTime(UserControlsExtension.GetDateTime(txtDataLancamento));
						this.NotaFiscalFornecedor.DataSaida = ConvertibleUtils.ToDateTime(UserControlsExtension.GetDateTime(txtDataSaida));
						this.NotaFiscalFornecedor.HoraSaida = ConvertibleUtils.ToTime(UserControlsExtension.GetTime(txtHoraSaida));
                        
                        // The checkbox counts only when the company preference allows choosing.
                        // Otherwise the flag is forced to false whatever the checkbox shows.
                        if (PreferenciaEmpresaEFDBusiness.IsEscolherNotaFiscalContabilizaEstoque(this.NotaFiscalFornecedor.Empresa))
                        {
                            this.NotaFiscalFornecedor.IsNaoContabilizaEstoque = chkNaoContabilizaEstoque.Checked;
                        }
                        else
                        {
                            this.NotaFiscalFornecedor.IsNaoContabilizaEstoque = false;
                        }
                        
                        // Destinatario
						this.NotaFiscalFornecedor.DestinatarioPessoa = NotaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa;
						// The recipient is always the company's own legal person. Its names and
						// documents are copied as a snapshot onto the invoice's fields.
						this.NotaFiscalFornecedor.DestinatarioApelidoFantasia = this.NotaFiscalFornecedor.DestinatarioPessoa.ApelidoFantasia;
						this.NotaFiscalFornecedor.DestinatarioNomeRazao = this.NotaFiscalFornecedor.DestinatarioPessoa.NomeRazao;
						this.NotaFiscalFornecedor.DestinatarioCpfCnpj = this.NotaFiscalFornecedor.DestinatarioPessoa.CpfCnpj;
						this.NotaFiscalFornecedor.DestinatarioRgIe = this.NotaFiscalFornecedor.DestinatarioPessoa.RgIe;
						this.NotaFiscalFornecedor.DestinatarioNomeRazao = this.NotaFiscalFornecedor.DestinatarioPessoa.NomeRazao;
						
                        // Emitente
						this.NotaFiscalFornecedor.EmitentePessoa = emitentePessoa;
						// The issuer snapshot is copied from the person that ValidarNotaFiscal
						// resolved.
						this.NotaFiscalFornecedor.EmitenteApelidoFantasia = this.NotaFiscalFornecedor.EmitentePessoa.ApelidoFantasia;
						this.NotaFiscalFornecedor.EmitenteNomeRazao = this.NotaFiscalFornecedor.EmitentePessoa.NomeRazao;
						this.NotaFiscalFornecedor.EmitenteCpfCnpj = this.NotaFiscalFornecedor.EmitentePessoa.CpfCnpj;
						this.NotaFiscalFornecedor.EmitenteRgIe = this.NotaFiscalFornecedor.EmitentePessoa.RgIe;
						this.NotaFiscalFornecedor.EmitenteNomeRazao = this.NotaFiscalFornecedor.EmitentePessoa.NomeRazao;
						
                        // Transportadora
						var transportadoraVO = new TransportadoraVW();
						// Loads the carrier chosen in txtTransportadora, fetching only the person
						// fields copied below. The null check after it handles a call that returns
						// no entity.
						transportadoraVO = this.txtTransportadora.GetEntity<TransportadoraVW>(em,
							ExpressionList.NewArray(
                            () => transportadoraVO.PessoaJuridica.Pessoa.Id,
							() => transportadoraVO.PessoaJuridica.Pessoa.ApelidoFantasia,
							() => transportadoraVO.PessoaJuridica.Pessoa.NomeRazao,
							() => transportadoraVO.PessoaJuridica.Pessoa.CpfCnpj,
							() => transportadoraVO.PessoaJuridica.Pessoa.RgIe)
							);
						
						// With a carrier, its legal person, the freight modality from
						// cmbModalidadeFrete and its name and document snapshot are set together.
						if (transportadoraVO != null)
						{
							this.NotaFiscalFornecedor.TransportadoraPessoa = transportadoraVO.PessoaJuridica;
							this.NotaFiscalFornecedor.TransportadoraModalidadeFrete = UserControlsExtension.GetValue<ModalidadeFreteEnum>(cmbModalidadeFrete);
							this.NotaFiscalFornecedor.TransportadoraApelidoFantasia = this.NotaFiscalFornecedor.TransportadoraPessoa.Pessoa.ApelidoFantasia;
							this.NotaFiscalFornecedor.TransportadoraNomeRazao = this.NotaFiscalFornecedor.TransportadoraPessoa.Pessoa.NomeRazao;
							this.NotaFiscalFornecedor.TransportadoraCpfCnpj = this.NotaFiscalFornecedor.TransportadoraPessoa.Pessoa.CpfCnpj;
							this.NotaFiscalFornecedor.TransportadoraRgIe = this.NotaFiscalFornecedor.TransportadoraPessoa.Pessoa.RgIe;
							this.NotaFiscalFornecedor.TransportadoraNomeRazao = this.NotaFiscalFornecedor.TransportadoraPessoa.Pessoa.NomeRazao;
						}
						else
						{
							// Without a carrier, only TransportadoraPessoa is cleared. The
							// modality and snapshot fields keep whatever values the loaded invoice
							// already had.
							this.NotaFiscalFornecedor.TransportadoraPessoa = null;
						}
						
						// Volume data is copied whether or not a carrier was chosen.
						this.NotaFiscalFornecedor.TransportadoraNumeracao = txtTransportadoraNumeracao.Text;
						this.NotaFiscalFornecedor.TransportadoraQuantidade = txtTransportadoraQuantidade.GetDecimalValue();
						this.NotaFiscalFornecedor.TransportadoraEspecie = txtTransportadoraEspecie.Text;
						this.NotaFiscalFornecedor.TransportadoraMarcaVolumes = txtTransportadoraMarca.Text;
						this.NotaFiscalFornecedor.TransportadoraPesoBruto = txtTransportadoraPesoBruto.GetDecimalValue();
						this.NotaFiscalFornecedor.TransportadoraPesoLiquido = txtTransportadoraPesoLiquido.GetDecimalValue();

						// Freight, tax and other billing values are stored exactly as entered.
						// Nothing here derives them from the percentages.
						this.NotaFiscalFornecedor.FreteFaturamentoValor = txtFreteFaturamentoValor.GetDecimalValue();
						this.NotaFiscalFornecedor.ImpostosFaturamentoValor = txtImpostosFaturamentoValor.GetDecimalValue();
						this.NotaFiscalFornecedor.OutrosFaturamentoValor = txtOutrosFaturamentoValor.GetDecimalValue();

						// The percentages are also stored as entered. No check ties them to the
						// values above.
						this.NotaFiscalFornecedor.FreteFaturamentoPercentual = txtFreteFaturamentoPercentual.GetDecimalValue();
						this.NotaFiscalFornecedor.ImpostosFaturamentoPercentual = txtImpostosFaturamentoPercentual.GetDecimalValue();
						this.NotaFiscalFornecedor.OutrosFaturamentoPercentual = txtOutrosFaturamentoPercentual.GetDecimalValue();

						// The state changes to Gerada only after every check has passed, just
						// before the save.
						this.NotaFiscalFornecedor.Estado = NotaFiscalFornecedorEstado.Gerada;
						this.NotaFiscalFornecedor.Observacao = txtObservacao.Text;

						// Salva a Nota
						em.Save(this.NotaFiscalFornecedor);
						
						// Commits only after Save returns. An exception in Save goes to the catch
						// below.
						em.CommitTransaction();
					}
					catch
					{
						// Rolls back, then rethrows so the outer handler shows the message instead
						// of the success path.
						em.RollbackTransaction();
						throw;
					}
				}
				
				// Runs only after the using block has committed and disposed the entity manager.
				ControlUtils.ShowMessageBox("Nota fiscal concluída com sucesso.");
				
				ControlUtils.Call(ControlUtils.GetDestroyParentControl());
			}
			catch (Exception ex)
			{
				// Validation messages, including the fuel distribution details, reach the user
				// through this message box.
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}
		/// <summary>
		/// Filters the fuel distribution grid to the invoice item whose key is in
		/// hiddenProdutoItemDistribuicao. An empty key adds no prefilters.
		/// </summary>
		private void gridProdutosDistribuicaoCombustivel_PrepareGridFilters()
		{
            var entityInstance = new PostoCombustivelDistribuicaoTanqueVO();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenProdutoItemDistribuicao.StatelessValue)))
            {
                var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // The filters below read the item Id and its invoice key parts (number, person,
                // model, series, company) from this key-only instance. No database load happens
                // here.
                notaFiscalFornecedorItem.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenProdutoItemDistribuicao.StatelessValue));
            
                this.gridProdutosDistribuicaoCombustivel.AddPreFilter(() => entityInstance.NotaFiscalFornecedorItem.Id, notaFiscalFornecedorItem.Id);

				this.gridProdutosDistribuicaoCombustivel.AddPreFilter(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero);
				this.gridProdutosDistribuicaoCombustivel.AddPreFilter(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id);
				this.gridProdutosDistribuicaoCombustivel.AddPreFilter(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id);
				this.gridProdutosDistribuicaoCombustivel.AddPreFilter(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie);
				this.gridProdutosDistribuicaoCombustivel.AddPreFilter(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id);
			}
		}

		/// <summary>
		/// Sets up the fuel distribution grid on the view entity. It has no title or pagination and
		/// is sorted by tank id, with tank code, tank name and quantity columns.
		/// </summary>
		private void gridProdutosDistribuicaoCombustivel_FrmLoad(ConsultaEventArgs args)
		{
			var entityInstance = new PostoCombustivelDistribuicaoTanqueVO();
			
			args.GridPanel.SearchConfig.Title = "";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.EntityType = entityInstance.GetType();
			// AutoLoad is off, so the grid stays empty until it is loaded explicitly.
			args.GridPanel.StorePrimary.AutoLoad = false;
			
			// Desativa a paginação
			args.GridPanel.HasPagination = false;
			
			// Determina a ordenação do grupo
			args.GridPanel.SearchConfig.Order = OrderBy.NewList(
				() => entityInstance.PostoCombustivelTanque.Id
				);

            // Colunas
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PostoCombustivelTanque.Id,
				new ColumnMetaData { Sortable = true, Header = "Cód. Tanque", Width = 15, Renderer = new IntegerRenderer() }, null);

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PostoCombustivelTanque.Descricao,
				new ColumnMetaData { Sortable = true, Header = "Tanque", Width = 15, Renderer = new TextRenderer() }, null);

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
				new ColumnMetaData { Sortable = true, Header = "Qtde", Width = 15, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Left }, null);
		}

        /// <summary>
        /// Filters the products grid by the five-part key of the invoice in hiddenNotaPrimaryKey.
        /// An empty key adds no prefilters.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalFornecedorItemVW();

            // Adiciona os filtros do cabeçalho da nota
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
            {
                // Replaces the shared NotaFiscalFornecedor with an instance built only from the
                // key. btnConfirmar_Click reloads it before use.
                this.NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                this.NotaFiscalFornecedor.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));

                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Empresa.Id, this.NotaFiscalFornecedor.Empresa.Id);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa.Id, this.NotaFiscalFornecedor.Pessoa.Id);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Modelo.Id, this.NotaFiscalFornecedor.Modelo.Id);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Serie, this.NotaFiscalFornecedor.Serie);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Numero, this.NotaFiscalFornecedor.Numero);
            }
        }
    }
}
