/*
 * Builds, without running it, the text of a T-SQL batch that gives each product's stock balance
 * for one company up to a cutoff date, together with a unit price from the default price table.
 * The path is fixed: map precoTipo to a price column, reject unknown types, pick one of three
 * templates from the two flags, build the company filter from empresa.Id, then fill the
 * placeholders in one string.Format call. The method is static and keeps no state, so each call
 * depends only on its arguments. A product shows up only if at least one movement row matches it,
 * because the union is attached with an INNER JOIN.
 */
using Veltatec.Base.Utils;
using System;
using System.Data;
using Dapper;
using Veltatec.Base;
using Veltatec.Data.SqlBuilder;
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Financeiro;
using System.Data.SqlClient;
using System.Web;
using System.Xml.Serialization;

namespace PelnoDex.Business.Operacoes.Estoque
{
    public static partial class EstoqueBusiness
    {
        /// <summary>
        /// Builds a T-SQL batch that returns one row per company and product with the stock balance
        /// up to dataFinal and a unit price. The template has three placeholders: {0} is the end
        /// date, {1} is the price column and {2} is the WHERE clause for the company. isGerencial
        /// takes precedence, so isInventario is only read when isGerencial is false.
        /// </summary>
        public static string GetSqlEstoqueFiscalPorData(EmpresaVO empresa, int precoTipo, string dataFinal, bool isGerencial, bool isInventario)
        {
            // precoTipo picks which column of the price formation row (alias FPT) the query
            // reports. Any value other than the three TipoPrecoEnum values leaves preco null.
            string preco = null;
            // The column name goes straight into the SQL text in two places: the SELECT list and
            // the GROUP BY. So only these three fixed names may ever be assigned here, never
            // caller text.
            if (precoTipo == PelnoDex.Domain.Enums.Financeiro.TipoPrecoEnum.Compra.GetValue())
            {
                // The branches are tested in order and the first match wins. For example, if
                // precoTipo equals the value for Compra, the SELECT list becomes "FPT.PrecoCompra
                // AS Preco" and the GROUP BY ends with "FPT.PrecoCompra,
                // P.QtdeEmbalagemTributavel". The price comes through the LEFT JOIN on FPT, so
                // this column can be NULL when the product has no row in the default table.
                preco = "FPT.PrecoCompra";
            } else if (precoTipo == PelnoDex.Domain.Enums.Financeiro.TipoPrecoEnum.Custo.GetValue())
            {
                // With the cost column, Preco is read from the same FPT row as the other two
                // options. That row is matched on the product's taxable packaging and on
                // @cTabelaPrecoPadrao, so switching columns never changes which row is read, only
                // which value the query reports.
                preco = "FPT.PrecoCusto";
            } else if (precoTipo == PelnoDex.Domain.Enums.Financeiro.TipoPrecoEnum.Venda.GetValue())
            {
                // This is the last recognised value. Any other precoTipo leaves preco at its
                // initial null and reaches the check below. A new price type added to
                // TipoPrecoEnum therefore needs its own branch here before callers can use it.
                preco = "FPT.PrecoVenda";
            }

            // This stops a precoTipo that matches none of the branches above. Without it, {1}
            // would be filled with nothing and the SELECT and GROUP BY would break.
            if (preco.IsEmpty()) {
                // The price type is the only argument checked before the SQL is built. empresa is
                // dereferenced later with no null check, and dataFinal is not checked at all, so a
                // malformed date fails only when SQL Server runs the batch. The exception is a
                // plain System.Exception, so callers can tell this case apart only by its message.
                throw new Exception("Preço não definido.");
            }

            // All three templates share the same outer shape. It reads the default price table
            // into @cTabelaPrecoPadrao. It then prices each product through its taxable packaging
            // (P.cProdutoEmbalagemTributavel) with a LEFT JOIN, so a product with no price row is
            // still listed, with a NULL Preco. Every source in the inner UNION ALL is converted to
            // the product's base unit as Quantidade * QtdeEmbalagem * (Fator / 100), rounded to
            // NUMERIC(15,4). For example, 2 boxes with QtdeEmbalagem 12 and Fator 100 count as 24,
            // and the same boxes with Fator 50 count as 12. EstoqueAtual is the sum of Entradas -
            // Saidas over every row.
            string sqlEstoqueFiscal;
            // The management variant draws on the widest set of sources. It covers ECF and counter
            // sales, manual entry and exit adjustments, non-fiscal purchases, future-delivery
            // credit and pickup, sale reversals, miscellaneous exits, consignment out and back,
            // and production inputs and outputs, along with supplier and own invoices.
            if (isGerencial) {
                // In this variant, the own-invoice branches (cTipo 19 and 20) skip any invoice
                // whose number, series, model and company match a sale, a pickup, a miscellaneous
                // exit, a sale reversal or a non-fiscal purchase. Those movements are already
                // counted by their own branches, so dropping the NOT EXISTS checks would count the
                // same goods twice. In the same way, the ECF branch leaves out sales tied to a
                // pickup item or carrying an invoice number.
                sqlEstoqueFiscal =
                        @"
            DECLARE @cTabelaPrecoPadrao INT;
            SELECT TOP 1 @cTabelaPrecoPadrao = VWP.TabelaPrecoPadrao FROM VwSys_EmpresaParametro VWP;

            SELECT
                Q.cEmpresa,
                P.cProduto,
                {1} AS Preco,
                SUM(Q.Entradas - Q.Saidas) AS EstoqueAtual
            FROM TbCad_ProdutoEmbalagem PE  
            INNER JOIN TbCad_Produto P ON PE.cProduto = P.cProduto
            INNER JOIN TbCad_ProdutoUnidade U ON U.cProdutoUnidade = PE.cProdutoUnidade
            LEFT JOIN TbCad_FormacaoPreco FPT ON FPT.cProdutoEmbalagem = P.cProdutoEmbalagemTributavel AND FPT.cTabelaPreco = @cTabelaPrecoPadrao
            INNER JOIN (
                
                --ECF SAIDA
                SELECT 
                    4 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM TbOpr_VendaEcfItem I
                INNER JOIN TbOpr_VendaECF V ON V.cVendaEcf = I.cVendaEcf AND V.cEmpresa = I.cEmpresa
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                INNER JOIN TbOpr_Venda VE ON VE.cVenda = V.cVenda AND VE.cEmpresa = V.cEmpresa
	            WHERE V.Estado != 1
		            AND VE.cVenda NOT IN (SELECT ROI.cVenda FROM dbo.TbOpr_RetirarOperacaoItem ROI WHERE ROI.cEmpresa = VE.cEmpresa AND ROI.cVenda IS NOT NULL)
		            AND VE.Estado IN (0, 3)
		            AND VE.NumeroNF IS NULL
                    AND CAST(V.DataHora AS DATE) <= '{0}'

                UNION ALL

                --ESTOQUE INICIAL
                SELECT 
                    5 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.EstoqueInicial * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
                FROM TbCad_ProdutoEstoqueInicial I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem

        
                UNION ALL
                
                --NFE FORNECEDOR ENTRADA
                SELECT
                    1 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
 	            FROM dbo.TbOpr_NotaFiscalFornecedorItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalFornecedor NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cPessoa = I.cPessoa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE NF.IsEstoqueConfirmado = 1
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
					AND C.IsNaoContabilizaEstoqueNFFornecedor = 0
					AND NF.IsNaoContabilizaEstoque = 0
                    AND CONVERT(DATE, CONVERT(VARCHAR, NF.DataLancamento, 102) + ' ' + CONVERT(VARCHAR, NF.HoraSaida, 108), 120) <= '{0}'
  
        
                UNION ALL

                --VENDA SAIDA
                SELECT 
                    6 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM TbOpr_AtendimentoItem I
                INNER JOIN TbOpr_Venda V ON V.cAtendimento = I.cAtendimento AND V.cEmpresa = I.cEmpresa
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE V.cVenda NOT IN (SELECT VECF.cVenda FROM dbo.TbOpr_VendaEcf VECF WHERE VECF.cEmpresa = V.cEmpresa)
		            AND I.Estado = 0
		            AND V.Estado != 10
                    AND CAST(V.DataHora AS DATE) <= '{0}'
  
                UNION ALL
  
                --AJUSTE ENTRADA ESTOQUE ENTRADA
                SELECT 
                    7 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
                FROM TbOpr_EntradaEstoque I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
				WHERE CAST(I.DataHora AS DATE) <= '{0}'
  
                UNION ALL

                --AJUSTE SAIDA ESTOQUE SAIDA
                SELECT 
                    8 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM TbOpr_SaidaEstoque I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
				WHERE CAST(I.DataHora AS DATE) <= '{0}'

                UNION ALL
                             
                --TABELA COMPRA NAO FISCAL ITEM
                SELECT 
                    9 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
	                0 AS Saidas
                FROM TbOpr_CompraNaoFiscalItem I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                INNER JOIN TbOpr_CompraNaoFiscal C ON C.cEmpresa = I.cEmpresa AND C.cCompraNaoFiscal = I.cCompraNaoFiscal
                WHERE C.IsEstoqueConfirmado = 1
                    AND C.Estado IN (1, 2)
					AND CAST(C.DataHora AS DATE) <= '{0}'

                UNION ALL

                --VENDA FUTURA FATURAMENTO ENTRADA
	            SELECT 
		            10 AS cTipo,
		            ROI.cEmpresa,
		            ROI.cProdutoEmbalagem,
		            CAST(ROI.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
		            0 AS Saidas
                FROM dbo.TbOpr_RetirarOperacaoItem ROI
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = ROI.cProdutoEmbalagem
                LEFT  JOIN TbOpr_Venda V ON V.cVenda = ROI.cVenda AND V.cEmpresa = ROI.cEmpresa
			    LEFT JOIN TbOpr_RetirarOperacao RO ON RO.cRetirarOperacao = ROI.cRetirarOperacao AND RO.cEmpresa = ROI.cEmpresa
			    WHERE ROI.IsCredito = 1
			    AND (CONVERT(DATE, V.DataHora) <= '{0}' OR CONVERT(DATE, RO.Data) <= '{0}')

	            UNION ALL

                --ESTORNO ENTRADA
	            SELECT 
		            11 AS cTipo,
   		            VEI.cEmpresa,
   		            AI.cProdutoEmbalagem,
		            CAST(VEI.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
   		            0 AS Saidas
	            FROM TbOpr_VendaEstornoItem VEI
	            INNER JOIN TbOpr_VendaEstorno VE ON VE.cEmpresa = VEI.cEmpresa AND VE.cOperacao = VEI.cOperacao
	            INNER JOIN TbOpr_AtendimentoItem AI ON AI.cAtendimentoItem = VEI.cAtendimentoItem
	            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = AI.cProdutoEmbalagem
	            WHERE VE.Estado IN (2, 3)
					AND CAST(VE.DataUltimaAlteracao AS DATE) <= '{0}'

                UNION ALL

                --SAIDA DIVERSA SAIDA
	            SELECT 
		            12 AS cTipo,
		            I.cEmpresa,
		            I.cProdutoEmbalagem,
		            0 AS Entradas,
		            CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
	            FROM TbOpr_SaidaDiversaEstoqueItem I
	            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            INNER JOIN TbOpr_SaidaDiversaEstoque S ON S.cEmpresa = I.cEmpresa AND S.cSaidaDiversaEstoque = I.cSaidaDiversaEstoque
	            WHERE S.Estado IN (2, 3)
					AND CAST(S.DataHoraConfirmacao AS DATE) <= '{0}'

	            UNION ALL

                --CONDICIONAL SAIDA
	            SELECT 
		            13 AS cTipo,
   		            CIC.cEmpresa,
   		            CIC.cProdutoEmbalagem,
		            0 AS Entradas,
   		            CAST(CIC.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
	            FROM VwOpr_CondicionalItemControle CIC
	            INNER JOIN TbOpr_Condicional C ON C.cCondicional = CIC.cCondicional AND C.cEmpresa = CIC.cEmpresa
	            INNER JOIN TbOpr_AtendimentoItem AI ON AI.cAtendimentoItem = CIC.cAtendimentoItem
	            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = AI.cProdutoEmbalagem
				WHERE CAST(CONVERT(VARCHAR, C.DataCondicional, 102) + ' ' + CONVERT(VARCHAR, C.HoraCondicional, 108) AS DATE) <= '{0}'

	            UNION ALL

                --VENDA FUTURA RETIRADA SAIDA
	            SELECT 
		            14 AS cTipo,
		            ROI.cEmpresa,
		            ROI.cProdutoEmbalagem,
		            0 AS Entradas,
		            CAST(ROI.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
	            FROM TbOpr_RetirarOperacaoItem ROI
	            INNER JOIN TbOpr_RetirarOperacao RO ON RO.cRetirarOperacao = ROI.cRetirarOperacao AND RO.cEmpresa = ROI.cEmpresa
	            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = ROI.cProdutoEmbalagem
	            WHERE ROI.IsCredito = 0 AND RO.IsConfirmado = 1 
				AND CAST(RO.Data AS DATE) <= '{0}'

	            UNION ALL

                --TABELA CONDICIONAL ITEM
	            SELECT 
		            15 AS cTipo,
   		            CD.cEmpresa,
   		            PE.cProdutoEmbalagem,
                    CAST((CI.QuantidadeConfirmada + CI.QuantidadeDevolvida) * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
		            0 AS Saidas
	            FROM TbOpr_CondicionalItem CI
	            INNER JOIN TbOpr_CondicionalDevolucao CD ON CD.cCondicionalDevolucao = CI.cCondicionalDevolucao
	            INNER JOIN TbOpr_AtendimentoItem AI ON AI.cAtendimentoItem = CI.cAtendimentoItem
	            INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = AI.cProdutoEmbalagem
				WHERE CI.IsConfirmado = 1
                AND CAST(CD.DataCondicionalDevolucao AS DATE) <= '{0}'

                UNION ALL
	            
                --TABELA FICHA TECNICA ENTRADA
	            SELECT 
		            16 AS cTipo,
		            I.cEmpresa,
		            I.cProdutoEmbalagem,
		            CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
		            0 AS Saidas
	            FROM TbOpr_FichaTecnicaProducaoOperacaoEntradaItem I
	            INNER JOIN TbOpr_FichaTecnicaProducaoOperacao O ON O.cEmpresa = I.cEmpresa AND O.cFichaTecnicaProducaoOperacao = I.cFichaTecnicaProducaoOperacao
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE
		            O.Estado = 1
                    AND O.Data <= '{0}'

	            UNION ALL
	            
	            --TABELA FICHA TECNICA SAIDA
	            SELECT 
		            17 AS cTipo,
		            I.cEmpresa,
		            I.cProdutoEmbalagem,
		            0 AS Entradas,
		            CAST(I.QuantidadeTotal * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
	            FROM TbOpr_FichaTecnicaProducaoOperacaoSaidaItem I
	            INNER JOIN TbOpr_FichaTecnicaProducaoOperacao O ON O.cEmpresa = I.cEmpresa AND O.cFichaTecnicaProducaoOperacao = I.cFichaTecnicaProducaoOperacao
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE O.Estado = 1
                    AND O.Data <= '{0}'

	            UNION ALL
  
	            --NFE PROPRIA SAIDA
	            SELECT 
		            19 AS cTipo,
		            I.cEmpresa, 
                    I.cProdutoEmbalagem, 
		            0 AS Entradas,
		            CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
	            FROM dbo.TbOpr_NotaFiscalPropriaItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalPropria NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE
		            NF.Estado = 3
		            AND NF.NumCOO IS NULL
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
		            AND C.IsEntrada = 0 
		            AND C.IsReferenciado = 0 
		            AND NF.IsNaoContabilizaEstoque = 0
		            AND C.IsVendaEntregaFutura = 0
		            AND NOT EXISTS (SELECT TOP 1
							            _V.cVenda
						            FROM TbOpr_Venda _V
						            WHERE
							            _V.NumeroNF = NF.Numero
							            AND _V.Serie = NF.Serie
							            AND _V.cNotaFiscalModelo = NF.cNotaFiscalModelo
							            AND _V.cEmpresa = NF.cEmpresa)
        		    AND NOT EXISTS (SELECT TOP 1
							            _RO.cRetirarOperacao
						            FROM TbOpr_RetirarOperacao _RO
						            WHERE
							            _RO.Numero = NF.Numero
							            AND _RO.Serie = NF.Serie
							            AND _RO.cNotaFiscalModelo = NF.cNotaFiscalModelo
							            AND _RO.cEmpresa = NF.cEmpresa)
                    AND NOT EXISTS (SELECT TOP 1
							            _SDE.cOperacao
						            FROM TbOpr_SaidaDiversaEstoque _SDE
						            WHERE
							            _SDE.Numero = NF.Numero
							            AND _SDE.Serie = NF.Serie
							            AND _SDE.cNotaFiscalModelo = NF.cNotaFiscalModelo
							            AND _SDE.cEmpresa = NF.cEmpresa)
                    AND CAST(NF.DataEmissao AS DATE) <= '{0}'


        	    UNION ALL
  
	            --NFE PROPRIA SAIDA
	            SELECT 
		            20 AS cTipo,
		            I.cEmpresa, 
                    I.cProdutoEmbalagem, 
		            CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
		            0 AS Saidas
	            FROM dbo.TbOpr_NotaFiscalPropriaItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalPropria NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE C.IsEntrada = 1 
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
		            AND C.IsReferenciado = 0 
		            AND NF.Estado = 3
		            AND NF.IsNaoContabilizaEstoque = 0
		            AND C.IsVendaEntregaFutura = 0
		            AND NOT EXISTS (SELECT TOP 1
							            _VE.cOperacao
						            FROM TbOpr_VendaEstorno _VE
						            WHERE
							            _VE.NumeroNF = NF.Numero
							            AND _VE.Serie = NF.Serie
							            AND _VE.cNotaFiscalModelo = NF.cNotaFiscalModelo
					                    AND _VE.cEmpresa = NF.cEmpresa)
                    AND NOT EXISTS (SELECT TOP 1
							            _CNF.cOperacao
						            FROM TbOpr_CompraNaoFiscal _CNF
						            WHERE
							            _CNF.Numero = NF.Numero
							            AND _CNF.Serie = NF.Serie
							            AND _CNF.cNotaFiscalModelo = NF.cNotaFiscalModelo
							            AND _CNF.cEmpresa = NF.cEmpresa)
                    AND CAST(NF.DataEmissao AS DATE) <= '{0}'

        
            ) AS Q ON PE.cProdutoEmbalagem = Q.cProdutoEmbalagem
            {2}
            GROUP BY Q.cEmpresa, P.cProduto, {1}, P.QtdeEmbalagemTributavel
        ";
            } else {
                // The inventory variant counts only the fiscal documents: ECF sales, initial
                // stock, supplier invoices, and own invoices in both directions (cTipo 1 to 5).
                if (isInventario) {
                    // Unlike the standard variant, the supplier-invoice branch here has no
                    // IsNaoContabilizaEstoqueNFFornecedor or IsNaoContabilizaEstoque filter.
                    // Invoices flagged that way still add to the inventory balance. Keep this
                    // difference in mind when changing either variant.
                    sqlEstoqueFiscal =
                        @"
            DECLARE @cTabelaPrecoPadrao INT;
            SELECT TOP 1 @cTabelaPrecoPadrao = VWP.TabelaPrecoPadrao FROM VwSys_EmpresaParametro VWP;

            SELECT
                Q.cEmpresa,
                P.cProduto,
                {1} AS Preco,
                SUM(Q.Entradas - Q.Saidas) AS EstoqueAtual
            FROM TbCad_ProdutoEmbalagem PE  
            INNER JOIN TbCad_Produto P ON PE.cProduto = P.cProduto
            INNER JOIN TbCad_ProdutoUnidade U ON U.cProdutoUnidade = PE.cProdutoUnidade
            LEFT JOIN TbCad_FormacaoPreco FPT ON FPT.cProdutoEmbalagem = P.cProdutoEmbalagemTributavel AND FPT.cTabelaPreco = @cTabelaPrecoPadrao
            INNER JOIN (
                
                --ECF SAIDA
                SELECT 
                    4 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM TbOpr_VendaEcfItem I
                INNER JOIN TbOpr_VendaECF V ON V.cVendaEcf = I.cVendaEcf AND V.cEmpresa = I.cEmpresa
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                INNER JOIN TbOpr_Venda VE ON VE.cVenda = V.cVenda AND VE.cEmpresa = V.cEmpresa
	            WHERE V.Estado != 1
		            AND VE.cVenda NOT IN (SELECT ROI.cVenda FROM dbo.TbOpr_RetirarOperacaoItem ROI WHERE ROI.cEmpresa = VE.cEmpresa AND ROI.cVenda IS NOT NULL)
		            AND VE.Estado IN (0, 3)
		            AND VE.NumeroNF IS NULL
                    AND CAST(V.DataHora AS DATE) <= '{0}'

                UNION ALL

                --ESTOQUE INICIAL
                SELECT 
                    5 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.EstoqueInicial * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
                FROM TbCad_ProdutoEstoqueInicial I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem

        
                UNION ALL
                
                --NFE FORNECEDOR INVENTARIO ENTRADA
                SELECT
                    1 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
 	            FROM dbo.TbOpr_NotaFiscalFornecedorItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalFornecedor NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cPessoa = I.cPessoa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE NF.IsEstoqueConfirmado = 1
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
                    AND CONVERT(DATE, CONVERT(VARCHAR, NF.DataLancamento, 102) + ' ' + CONVERT(VARCHAR, NF.HoraSaida, 108), 120) <= '{0}'
  
        
                UNION ALL

                --NFE PROPRIA SAIDA
                SELECT 
                    2 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM dbo.TbOpr_NotaFiscalPropriaItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalPropria NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE NF.Estado = 3 
		            AND NF.NumCOO IS NULL
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
		            AND C.IsEntrada = 0 
		            AND C.IsReferenciado = 0 
		            AND NF.IsNaoContabilizaEstoque = 0
		            AND C.IsVendaEntregaFutura = 0
                    AND CAST(NF.DataEmissao AS DATE) <= '{0}'  
                
        
                UNION ALL
                
                --NFE PROPRIA ENTRADA
                SELECT 
                    3 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
                FROM dbo.TbOpr_NotaFiscalPropriaItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalPropria NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE C.IsEntrada = 1 
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
		            AND C.IsReferenciado = 0 
		            AND NF.Estado = 3
		            AND NF.IsNaoContabilizaEstoque = 0
		            AND C.IsVendaEntregaFutura = 0
                    AND CAST(NF.DataEmissao AS DATE) <= '{0}'                
        
        
            ) AS Q ON PE.cProdutoEmbalagem = Q.cProdutoEmbalagem
            {2}
            GROUP BY Q.cEmpresa, P.cProduto, {1}, P.QtdeEmbalagemTributavel
        ";
                } else {
                    // The standard fiscal variant uses the same sources as the inventory one. The
                    // only difference is that supplier invoices flagged as not counting toward
                    // stock are excluded. Own invoices are counted whether or not a sale or other
                    // operation refers to them, because this variant has no management branches
                    // that could count them twice.
                    sqlEstoqueFiscal =
                        @"
            DECLARE @cTabelaPrecoPadrao INT;
            SELECT TOP 1 @cTabelaPrecoPadrao = VWP.TabelaPrecoPadrao FROM VwSys_EmpresaParametro VWP;

            SELECT
                Q.cEmpresa,
                P.cProduto,
                {1} AS Preco,
                SUM(Q.Entradas - Q.Saidas) AS EstoqueAtual
            FROM TbCad_ProdutoEmbalagem PE  
            INNER JOIN TbCad_Produto P ON PE.cProduto = P.cProduto
            INNER JOIN TbCad_ProdutoUnidade U ON U.cProdutoUnidade = PE.cProdutoUnidade
            LEFT JOIN TbCad_FormacaoPreco FPT ON FPT.cProdutoEmbalagem = P.cProdutoEmbalagemTributavel AND FPT.cTabelaPreco = @cTabelaPrecoPadrao
            INNER JOIN (
                
                --ECF SAIDA
                SELECT 
                    4 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM TbOpr_VendaEcfItem I
                INNER JOIN TbOpr_VendaECF V ON V.cVendaEcf = I.cVendaEcf AND V.cEmpresa = I.cEmpresa
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                INNER JOIN TbOpr_Venda VE ON VE.cVenda = V.cVenda AND VE.cEmpresa = V.cEmpresa
	            WHERE V.Estado != 1
		            AND VE.cVenda NOT IN (SELECT ROI.cVenda FROM dbo.TbOpr_RetirarOperacaoItem ROI WHERE ROI.cEmpresa = VE.cEmpresa AND ROI.cVenda IS NOT NULL)
		            AND VE.Estado IN (0, 3)
		            AND VE.NumeroNF IS NULL
                    AND CAST(V.DataHora AS DATE) <= '{0}'

                UNION ALL

                --ESTOQUE INICIAL
                SELECT 
                    5 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.EstoqueInicial * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
                FROM TbCad_ProdutoEstoqueInicial I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem

        
                UNION ALL
                
                --NFE FORNECEDOR ENTRADA
                SELECT
                    1 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
 	            FROM dbo.TbOpr_NotaFiscalFornecedorItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalFornecedor NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cPessoa = I.cPessoa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE NF.IsEstoqueConfirmado = 1
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
					AND C.IsNaoContabilizaEstoqueNFFornecedor = 0
					AND NF.IsNaoContabilizaEstoque = 0
                    AND CONVERT(DATE, CONVERT(VARCHAR, NF.DataLancamento, 102) + ' ' + CONVERT(VARCHAR, NF.HoraSaida, 108), 120) <= '{0}'
  
        
                UNION ALL

                --NFE PROPRIA SAIDA
                SELECT 
                    2 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    0 AS Entradas,
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Saidas
                FROM dbo.TbOpr_NotaFiscalPropriaItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalPropria NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE NF.Estado = 3 
		            AND NF.NumCOO IS NULL
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
		            AND C.IsEntrada = 0 
		            AND C.IsReferenciado = 0 
		            AND NF.IsNaoContabilizaEstoque = 0
		            AND C.IsVendaEntregaFutura = 0
                    AND CAST(NF.DataEmissao AS DATE) <= '{0}'  
                
        
                UNION ALL
                
                --NFE PROPRIA ENTRADA
                SELECT 
                    3 AS cTipo,
                    I.cEmpresa, 
                    I.cProdutoEmbalagem, 
                    CAST(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) AS NUMERIC(15,4)) AS Entradas,
                    0 AS Saidas
                FROM dbo.TbOpr_NotaFiscalPropriaItem I 
	            INNER JOIN dbo.TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
	            INNER JOIN dbo.TbOpr_NotaFiscalPropria NF ON
		            NF.cEmpresa = I.cEmpresa
		            AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
		            AND NF.Serie = I.Serie
		            AND NF.Numero = I.Numero
	            INNER JOIN dbo.TbOpr_Operacao O ON O.cEmpresa = NF.cEmpresa AND O.cOperacao = NF.cOperacao
	            INNER JOIN dbo.TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
	            WHERE C.IsEntrada = 1 
		            AND C.IsConsumo = 0
		            AND C.IsComodato = 0
		            AND C.IsReferenciado = 0 
		            AND NF.Estado = 3
		            AND NF.IsNaoContabilizaEstoque = 0
		            AND C.IsVendaEntregaFutura = 0
                    AND CAST(NF.DataEmissao AS DATE) <= '{0}'                
        
        
            ) AS Q ON PE.cProdutoEmbalagem = Q.cProdutoEmbalagem
            {2}
            GROUP BY Q.cEmpresa, P.cProduto, {1}, P.QtdeEmbalagemTributavel
        ";
                }
            }

            // The company filter is applied to the outer query on Q.cEmpresa. It therefore
            // restricts rows coming from every source in the union at once. It is placed between
            // the join and the GROUP BY, which is where {2} sits in each template. The "0" format
            // writes the id as a whole number with no decimal separator, so the output does not
            // depend on the culture.
            string selecioneEstoqueFiscalEmpresa = string.Format(" WHERE 1 = 1 AND Q.cEmpresa = {0:0} ", empresa.Id);
            // {0} appears in many branches, and string.Format fills every occurrence with the same
            // date. Each single quote in dataFinal is doubled so the value cannot close the '...'
            // literal it sits in. The date is compared as a string literal against DATE values, so
            // it must be in a form that SQL Server converts to a date. A null dataFinal is passed
            // through as null rather than throwing here.
            return string.Format(sqlEstoqueFiscal, dataFinal?.Replace("'", "''"), preco, selecioneEstoqueFiscalEmpresa);
        }
    }
}
