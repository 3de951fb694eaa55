/*
 * Saves one product line of a supplier invoice from the product dialog. The handler first checks
 * the dialog fields and reads a company preference, outside any transaction. Inside one
 * transaction it then reloads the invoice header by the key in hiddenNotaPrimaryKey and stores it
 * in this.NotaFiscalFornecedor. It builds the item from the form, an optional tax-rate check and
 * one tax calculation, and saves it; hiddenProdutoPrimaryKey decides whether an existing item is
 * updated or a new one is created. After the commit it clears that key, reloads the grid,
 * recalculates the invoice totals and stock, and closes the dialog.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        #region Eventos da Tela - Nota fiscal item
        /// <summary>
        /// Runs when the product is confirmed. Any exception ends the handler early and is reported
        /// only as a message box, so the dialog stays open for correction.
        /// </summary>
        private void btnConfirmarProduto_Click( object sender, DirectEventArgs e )
        {
            // Covers both the validations and the transactional block, so their error messages
            // reach the user the same way.
            try
            {
                #region Validações
                // A quantity of exactly zero is rejected; the value is kept and becomes
                // notaFiscalItem.Quantidade.
                decimal quantidade = txtProdutoQuantidade.GetDecimalValue();
                if( quantidade == 0 )
                {
                    throw new Exception( "A quantidade deve ser maior que zero." );
                }
                // A price of exactly zero is rejected; the value becomes ValorUnitarioBruto and
                // feeds the gross total.
                decimal preco = txtProdutoPrecoUnitarioBruto.GetDecimalValue();
                if( preco == 0 )
                {
                    throw new Exception( "O preço do produto deve ser maior que zero." );
                }
                // Serves only as the target of the lambdas below, which name the packaging
                // properties to load; the object itself is never filled or saved.
                ProdutoEmbalagemVO produtoEmbalagemPesquisa = new ProdutoEmbalagemVO();
                // The listed properties are the ones read later: description, unit abbreviation,
                // EAN and NCM are copied onto the item, and IsControlaDataVencimento decides
                // whether an expiry date is stored.
                ProdutoEmbalagemVO produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>( ExpressionList.New(
                    () => produtoEmbalagemPesquisa.Ean,
                    () => produtoEmbalagemPesquisa.ProdutoUnidade.Sigla,
                    () => produtoEmbalagemPesquisa.RegraTributaria.Id,
                    () => produtoEmbalagemPesquisa.RegraTributariaModuloCalreLia.Id,
                    () => produtoEmbalagemPesquisa.Descricao,
                    () => produtoEmbalagemPesquisa.Produto.NCM.Id,
                    () => produtoEmbalagemPesquisa.IsControlaDataVencimento) );

                if( produtoEmbalagem == null )
                {
                    throw new Exception( "Selecione um produto." );
                }

                // The packaging must carry a tax rule, although the rule stored on the item is the
                // one returned by GetRegraTributariaCorreta further down.
                if( produtoEmbalagem.RegraTributaria == null )
                {
                    throw new Exception( "Produto sem regra tributária." );
                }

                // The CFOP and the four CST controls are checked here only for a selection; the
                // item later reads each of them again from the same control.
                EfdCfopVO cfop = txtProdutoCfop.GetEntity<EfdCfopVO>();
                if( cfop == null )
                {
                    throw new Exception( "Selecione um CFOP." );
                }

                EfdCstIcmsVO cstIcms = txtProdutoCstIcms.GetEntity<EfdCstIcmsVO>();
                if( cstIcms == null )
                {
                    throw new Exception( "Selecione um CST ICMS." );
                }

                EfdCstIpiVO cstIpi = txtProdutoCstIpi.GetEntity<EfdCstIpiVO>();
                if( cstIpi == null )
                {
                    throw new Exception( "Selecione um CST IPI." );
                }

                EfdCstPisVO cstPis = txtProdutoCstPis.GetEntity<EfdCstPisVO>();
                if( cstPis == null )
                {
                    throw new Exception( "Selecione um CST PIS." );
                }

                EfdCstCofinsVO cstCofins = txtProdutoCstCofins.GetEntity<EfdCstCofinsVO>();
                if( cstCofins == null )
                {
                    throw new Exception( "Selecione um CST COFINS." );
                }

                // The logged-in company is used for the rule lookup, the rate-check preference and
                // the accounting account.
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada( this.Page );

                // Read before the transaction opens; it only switches the rate comparison on or
                // off and does not affect the calculation itself.
                bool checarRegraTributariaNFFornecedor = PreferenciaEmpresaEFDBusiness.IsChecarRegraTributariaNFFornecedor( empresaLogada );
                #endregion

                // The entity manager is disposed when the using block ends, on success and on
                // failure.
                using( IEntityManager transaction = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ), null ) )
                {
                    try
                    {
                        // Everything from here up to the commit, the header reload and the item
                        // save among it, belongs to this transaction.
                        transaction.BeginTransaction();

                        // Replaced by the loaded header right below; if that load throws, the
                        // field is left holding this empty invoice.
                        this.NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                        NotaFiscalFornecedorItemVO notaFiscalItem = new NotaFiscalFornecedorItemVO();

                        NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                        // The header is identified only by the key kept in the hidden field, so
                        // the item is always attached to the invoice the page is editing.
                        notaFiscalFornecedor.SetPrimaryKey( hiddenNotaPrimaryKey.StatelessValue.FormatString() );

                        // Loads only the listed header properties; CFOP, company, operation and
                        // launch date are the ones this handler uses afterwards.
                        this.NotaFiscalFornecedor = EntityUtils.FillEntity<NotaFiscalFornecedorVO>( notaFiscalFornecedor, ExpressionList.New(
                                           () => notaFiscalFornecedor.Numero,
                                           () => notaFiscalFornecedor.Modelo.Id,
                                           () => notaFiscalFornecedor.Modelo.Descricao,
                                           () => notaFiscalFornecedor.Empresa.Id,
                                           () => notaFiscalFornecedor.Operacao.Id,
                                           () => notaFiscalFornecedor.Operacao.Empresa.Id,
                                           () => notaFiscalFornecedor.DataEmissao,
                                           () => notaFiscalFornecedor.Xml,
                                           () => notaFiscalFornecedor.XmlProcesso,
                                           () => notaFiscalFornecedor.Chave,
                                           () => notaFiscalFornecedor.Cfop.Id,
                                           () => notaFiscalFornecedor.Cfop.Descricao,
                                           () => notaFiscalFornecedor.Cfop.IsEntrada,
                                           () => notaFiscalFornecedor.Cfop.IsForaUF,
                                           () => notaFiscalFornecedor.Cfop.IsDevolucao,
                                           () => notaFiscalFornecedor.DestinatarioPessoa.Id,
                                           () => notaFiscalFornecedor.DestinatarioPessoa.NomeRazao,
                                           () => notaFiscalFornecedor.DataLancamento,
                                           () => notaFiscalFornecedor.DataSaida,
                                           () => notaFiscalFornecedor.HoraSaida,
                                           () => notaFiscalFornecedor.Observacao,
                                           () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.Id,
                                           () => notaFiscalFornecedor.TransportadoraEspecie,
                                           () => notaFiscalFornecedor.TransportadoraMarcaVolumes,
                                           () => notaFiscalFornecedor.TransportadoraModalidadeFrete,
                                           () => notaFiscalFornecedor.TransportadoraNumeracao,
                                           () => notaFiscalFornecedor.TransportadoraPesoLiquido,
                                           () => notaFiscalFornecedor.TransportadoraPesoBruto,
                                           () => notaFiscalFornecedor.TransportadoraQuantidade,
                                           () => notaFiscalFornecedor.BaseCalculoIcmsValor,
                                           () => notaFiscalFornecedor.BaseCalculoIcmsStValor,
                                           () => notaFiscalFornecedor.IcmsValor,
                                           () => notaFiscalFornecedor.IcmsDesoneradoValor,
                                           () => notaFiscalFornecedor.IcmsStValor,
                                           () => notaFiscalFornecedor.FcpStValor,
                                           () => notaFiscalFornecedor.IpiValor,
                                           () => notaFiscalFornecedor.PisValor,
                                           () => notaFiscalFornecedor.CofinsValor,
                                           () => notaFiscalFornecedor.TotalProdutosValor,
                                           () => notaFiscalFornecedor.FreteValor,
                                           () => notaFiscalFornecedor.DescontoValor,
                                           () => notaFiscalFornecedor.SeguroValor,
                                           () => notaFiscalFornecedor.OutrasDespesasValor,
                                           () => notaFiscalFornecedor.TotalNotaValor,
                                           () => notaFiscalFornecedor.NumeroProtocolo,
                                           () => notaFiscalFornecedor.NumeroProtocoloCancelamento,
                                           () => notaFiscalFornecedor.Estado ) );

                        // Links the item to its invoice header before it is saved.
                        notaFiscalItem.NotaFiscalFornecedor = this.NotaFiscalFornecedor;

                        //Buscar a regra tributaria para comparar
                        RegraTributariaVO regraTributariaAtual = TributacaoBusiness.GetRegraTributariaCorreta(
                            empresaLogada,
                            produtoEmbalagem,
                            this.NotaFiscalFornecedor.Cfop );

                        // The three rates are read once so that the same values are compared with
                        // the rule and passed to the tax calculation.
                        decimal icmsPercentual = txtProdutoIcmsPercentual.GetDecimalValue();
                        decimal pisPercentual = txtProdutoPisPercentual.GetDecimalValue();
                        decimal cofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();

                        // The comparison runs only when the company preference asks for it and "do
                        // not perform calculations" is unchecked; with either condition off, any
                        // rate the user typed is accepted.
                        if( checarRegraTributariaNFFornecedor && !chkNaoRealizarCalculos.Checked )
                        {
                            // Decimal equality compares values, so a rule rate of 18 matches a
                            // typed 18.00. A typed 12 against a rule rate of 18 throws here, the
                            // transaction is rolled back and the message names the rule Id.
                            if( regraTributariaAtual.AliquotaIcmsEntrada != icmsPercentual )
                            {
                                throw new Exception( $"A aliquota do ICMS está diferente da Regra Tributaria[{regraTributariaAtual.Id:0}]." );
                            }
                            if( regraTributariaAtual.AliquotaPisEntrada != pisPercentual )
                            {
                                throw new Exception( $"A aliquota do PIS está diferente da Regra Tributaria[{regraTributariaAtual.Id:0}]." );
                            }
                            if( regraTributariaAtual.AliquotaCofinsEntrada != cofinsPercentual )
                            {
                                throw new Exception( $"A aliquota do COFINS está diferente da Regra Tributaria[{regraTributariaAtual.Id:0}]." );
                            }
                        }
                        // The item stores the rule resolved for company, packaging and the header
                        // CFOP, whether or not the rates were compared.
                        notaFiscalItem.RegraTributaria = regraTributariaAtual;

                        notaFiscalItem.ProdutoEmbalagem = produtoEmbalagem;
                        // An expiry date is stored only for packagings that control expiry;
                        // otherwise DataVencimento keeps the value of a newly created item.
                        if( notaFiscalItem.ProdutoEmbalagem.IsControlaDataVencimento )
                        {
                            notaFiscalItem.DataVencimento = txtProdutoDataVencimento.GetDateTime();
                        }
                        // The item's CFOP comes from the dialog, while the rule lookup above used
                        // the header CFOP.
                        notaFiscalItem.Cfop = txtProdutoCfop.GetEntity<EfdCfopVO>();
                        notaFiscalItem.Descricao = notaFiscalItem.ProdutoEmbalagem.Descricao;
                        notaFiscalItem.Unidade = notaFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla;
                        notaFiscalItem.Ean = notaFiscalItem.ProdutoEmbalagem.Ean;
                        notaFiscalItem.Ncm = notaFiscalItem.ProdutoEmbalagem.Produto.NCM.Id;
                        notaFiscalItem.Quantidade = quantidade;
                        notaFiscalItem.ValorUnitarioBruto = preco;
                        notaFiscalItem.DescontoValor = txtProdutoDescontoValor.GetDecimalValue();
                        // Only the gross total is computed here: a quantity of 3 at 1.333 gives
                        // 3.999, which rounds to 4.00. The net totals on the next lines are taken
                        // from the form as typed.
                        notaFiscalItem.ValorTotalBruto = ( notaFiscalItem.ValorUnitarioBruto * notaFiscalItem.Quantidade ).RoundD( 2 );
                        notaFiscalItem.ValorTotalLiquido = txtProdutoPrecoTotalLiquido.GetDecimalValue();
                        notaFiscalItem.ValorUnitarioLiquido = txtProdutoPrecoUnitarioLiquido.GetDecimalValue();
                        notaFiscalItem.FreteValor = txtProdutoFreteValor.GetDecimalValue();
                        notaFiscalItem.OutrasDespesas = txtProdutoOutrasDespesasValor.GetDecimalValue();

                        // The tax calculation starts from the net line total and applies freight,
                        // other expenses, discounts and the ICMS, ST, IPI, PIS and COFINS rates
                        // entered in the dialog.
                        TributacaoArgs tributacaoArgs = new TributacaoArgs();
                        tributacaoArgs.PrecoInicial = notaFiscalItem.ValorTotalLiquido;
                        tributacaoArgs.ImpostoFreteValor = notaFiscalItem.FreteValor;
                        tributacaoArgs.ImpostoOutrasDespesasValor = notaFiscalItem.OutrasDespesas;
                        tributacaoArgs.ImpostoDescontosValor = notaFiscalItem.DescontoValor;
                        tributacaoArgs.ImpostoIcmsPercentual = icmsPercentual;
                        tributacaoArgs.ImpostoReducaoIcmsPercentual = txtProdutoReducaoIcmsPercentual.GetDecimalValue();
                        tributacaoArgs.ImpostoIcmsCreditoStPercentual = txtProdutoIcmsStCreditoPercentual.GetDecimalValue();
                        tributacaoArgs.ImpostoIcmsStPercentual = txtProdutoIcmsStPercentual.GetDecimalValue();
                        tributacaoArgs.ImpostoMvaStPercentual = txtProdutoMvaPercentual.GetDecimalValue();
                        tributacaoArgs.ImpostoReducaoIcmsStPercentual = txtProdutoReducaoIcmsStPercentual.GetDecimalValue();
                        tributacaoArgs.ImpostoIpiPercentual = txtProdutoIpiPercentual.GetDecimalValue();
                        tributacaoArgs.ImpostoPisPercentual = pisPercentual;
                        tributacaoArgs.ImpostoCofinsPercentual = cofinsPercentual;
                        // The tax regime is looked up through the open transaction for the
                        // header's company, not for the logged-in company.
                        tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal( transaction, this.NotaFiscalFornecedor.Empresa, false ).Id;

                        // Only ImpostoCreditoIcmsStValor is taken from this result; every other
                        // tax base and value on the item comes straight from the form fields.
                        TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores( tributacaoArgs );

                        notaFiscalItem.CstIcms = txtProdutoCstIcms.GetEntity<EfdCstIcmsVO>();
                        // The ICMS, PIS and COFINS rates read again here give the same values that
                        // were checked and passed to the calculation above.
                        notaFiscalItem.IcmsPercentual = txtProdutoIcmsPercentual.GetDecimalValue();
                        notaFiscalItem.ReducaoIcmsPercentual = txtProdutoReducaoIcmsPercentual.GetDecimalValue();
                        notaFiscalItem.BaseCalculoIcms = txtProdutoBaseCalculoIcms.GetDecimalValue();
                        notaFiscalItem.IcmsValor = txtProdutoIcmsValor.GetDecimalValue();
                        notaFiscalItem.IcmsDesoneradoValor = txtProdutoIcmsDesoneradoValor.GetDecimalValue();

                        notaFiscalItem.ModalidadeSt = cmbModalidadeSt.GetValue<ModalidadeSt>();
                        notaFiscalItem.MvaPercentual = txtProdutoMvaPercentual.GetDecimalValue();
                        notaFiscalItem.PautaValor = txtProdutoPautaValor.GetDecimalValue();
                        notaFiscalItem.IcmsStPercentual = txtProdutoIcmsStPercentual.GetDecimalValue();
                        notaFiscalItem.ReducaoIcmsStPercentual = txtProdutoReducaoIcmsStPercentual.GetDecimalValue();
                        notaFiscalItem.IcmsStCreditoPercentual = txtProdutoIcmsStCreditoPercentual.GetDecimalValue();
                        // The ST credit value is the only value that depends on the calculation,
                        // so a change to the credit rate or the net total changes it even when the
                        // other form values stay the same.
                        notaFiscalItem.IcmsStCreditoValor = tributacaoResult.ImpostoCreditoIcmsStValor;
                        notaFiscalItem.BaseCalculoIcmsSt = txtProdutoBaseCalculoIcmsSt.GetDecimalValue();
                        notaFiscalItem.IcmsStValor = txtProdutoIcmsStValor.GetDecimalValue();
                        notaFiscalItem.FcpStValor = txtProdutoFcpStValor.GetDecimalValue();

                        notaFiscalItem.CstIpi = txtProdutoCstIpi.GetEntity<EfdCstIpiVO>();
                        notaFiscalItem.BaseCalculoIpi = txtProdutoBaseCalculoIpi.GetDecimalValue();
                        notaFiscalItem.IpiPercentual = txtProdutoIpiPercentual.GetDecimalValue();
                        notaFiscalItem.IpiValor = txtProdutoIpiValor.GetDecimalValue();

                        notaFiscalItem.CstPis = txtProdutoCstPis.GetEntity<EfdCstPisVO>();
                        notaFiscalItem.BaseCalculoPis = txtProdutoBaseCalculoPis.GetDecimalValue();
                        notaFiscalItem.PisPercentual = txtProdutoPisPercentual.GetDecimalValue();
                        notaFiscalItem.PisValor = txtProdutoPisValor.GetDecimalValue();

                        notaFiscalItem.CstCofins = txtProdutoCstCofins.GetEntity<EfdCstCofinsVO>();
                        notaFiscalItem.BaseCalculoCofins = txtProdutoBaseCalculoCofins.GetDecimalValue();
                        notaFiscalItem.CofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();
                        notaFiscalItem.CofinsValor = txtProdutoCofinsValor.GetDecimalValue();

                        // The accounting account depends on the company and the item CFOP, so a
                        // different CFOP can give a different account.
                        notaFiscalItem.ContaContabil = TributacaoBusiness.GetContaContabil( transaction, empresaLogada, notaFiscalItem.Cfop );

                        // Set on both the new and the existing-item paths before the save.
                        notaFiscalItem.Persisted = true;
                        // A non-empty hidden product key means an existing item is being edited;
                        // an empty key means a new item.
                        if( !hiddenProdutoPrimaryKey.StatelessValue.FormatString().IsEmpty() )
                        {
                            // The item gets the stored key and is marked as loaded, so the fill
                            // below reads the existing row inside the same transaction.
                            notaFiscalItem.SetPrimaryKey( hiddenProdutoPrimaryKey.StatelessValue.FormatString() );
                            notaFiscalItem.MakeLoaded();
                            // Only the stored product code and item number are fetched, so the
                            // sequence number and any code already recorded survive the edit.
                            NotaFiscalFornecedorItemVO notaFiscalItemBanco = EntityUtils.FillEntity<NotaFiscalFornecedorItemVO>( notaFiscalItem, transaction, ExpressionList.New(
                                () => notaFiscalItem.CodigoProduto,
                                () => notaFiscalItem.nItem ) );

                            notaFiscalItem.nItem = notaFiscalItemBanco.nItem;
                            // If no product code was recorded, for example 1234 as the packaging
                            // Id, that Id formatted by FormatInteger becomes the code; otherwise
                            // the stored code is kept unchanged.
                            if( notaFiscalItemBanco.CodigoProduto.IsEmpty() )
                            {
                                notaFiscalItem.CodigoProduto = notaFiscalItem.ProdutoEmbalagem.Id.FormatInteger();
                            }
                            else
                            {
                                notaFiscalItem.CodigoProduto = notaFiscalItemBanco.CodigoProduto;
                            }
                        }
                        else
                        {
                            // A new item always takes its product code from the packaging Id;
                            // nItem is not set on this path.
                            notaFiscalItem.CodigoProduto = notaFiscalItem.ProdutoEmbalagem.Id.FormatInteger();
                        }

                        // One save covers both the insert and the update; which one applies
                        // follows from whether a primary key was set above.
                        transaction.Save( notaFiscalItem );

                        // The grid, totals and stock steps come after the commit, so they work
                        // with the saved item.
                        transaction.CommitTransaction();
                        // Clearing the key makes the next confirmation create a new item unless an
                        // existing one is selected again.
                        this.hiddenProdutoPrimaryKey.SetValueCall( null );
                        this.gridProdutos.Reload();

                        // Totals are recalculated from the header reloaded in this handler.
                        CalcularTotais( this.NotaFiscalFornecedor );

                        // Stock is recalculated only for this item's packaging, as a supplier NF-e
                        // entry, using the item CFOP and the invoice launch date.
                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(
                            this.NotaFiscalFornecedor.Empresa,
                            this.NotaFiscalFornecedor.Operacao.Id,
                            new double?[] { notaFiscalItem.ProdutoEmbalagem.Id },
                            new TipoOperacaoEstoqueEnum[]
                            {
                            TipoOperacaoEstoqueEnum.EntradaFornecedorNFe
                            },
                            notaFiscalItem.Cfop,
                            this.NotaFiscalFornecedor.DataLancamento );

                        // Reached only when every earlier step succeeded; on any error the dialog
                        // stays open and shows the message.
                        this.windowProduto.Hide();
                    }
                    catch
                    {
                        // The exception is rethrown after the rollback, so the outer catch can
                        // show its message.
                        transaction.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch( Exception ex )
            {
                // Only the exception message is shown; the stack and inner exceptions are not
                // shown.
                ControlUtils.ShowMessageBox( ex.Message );
            }
        }
        #endregion
    }
}
