/*
 * Holds SQL fragments that are concatenated into one query returning a stock balance per company
 * and product, counting only movements dated on or before a cutoff date. The fiscal head opens a
 * derived table with an `INNER JOIN (`, and its first two branches need no leading `UNION ALL`;
 * every other movement fragment begins with `UNION ALL` so it can be appended after it, and the
 * group-by fragment must come last to close the derived table. Each branch turns a document line
 * into base units and fills either Entradas or Saidas, and the outer query sums `Entradas -
 * Saidas`. Placeholder {0} is the cutoff date, {1} is a price expression shared by the head and
 * the tail, and {2} is text inserted before GROUP BY.
 */
namespace PelnoDex.Business.Operacoes.Estoque
{
    public static partial class EstoqueBusiness
    {
        /// <summary>
        /// Counts items of the company's own issued notes as exits (cTipo 2): the note must have
        /// Estado 3, no NumCOO, and a CFOP that is not an entry, consumption, loan, referenced or
        /// future-delivery sale. The inner join to TbOpr_Operacao uses none of its columns, but a
        /// note whose operation row is missing drops out. Quantity becomes base units as Quantidade
        /// × QtdeEmbalagem × (Fator / 100), for example 3 boxes of 12 with Fator 200 give 3 × 12 ×
        /// 2 = 72. The cast to NUMERIC(15,4) keeps every branch's column types aligned for the
        /// UNION ALL.
        /// </summary>
        private const string SqlNfePropriaSaida = @"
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
                
        ";

        /// <summary>
        /// Counts own notes whose CFOP is an entry as stock entries (cTipo 3), dated by emission
        /// date like the exit fragment. Unlike the exit fragment it has no NumCOO filter, so entry
        /// notes count whether or not that column is set. The {0} value sits inside quotes, so it
        /// is compared as a string literal that SQL Server converts to a date against
        /// `CAST(NF.DataEmissao AS DATE)`. The day of the cutoff therefore counts in full.
        /// </summary>
        private const string SqlNfePropriaEntrada = @"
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
        
        ";

        /// <summary>
        /// Counts supplier note items as entries (cTipo 1), but only once the note's stock is
        /// confirmed and neither the CFOP nor the note is flagged to be left out of stock. The
        /// note's date is built from DataLancamento in style 102 (yyyy.mm.dd) and HoraSaida in
        /// style 108 (hh:mi:ss), then converted with style 120 to DATE. This drops the time again,
        /// so a note entered late on the cutoff day still counts. The join also matches cPessoa,
        /// because supplier notes are keyed by issuer as well as by number, series and model.
        /// </summary>
        private const string SqlNfFornecedorEntrada = @"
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
  
        ";

        /// <summary>
        /// Same supplier-note entry branch as the fragment above, also tagged cTipo 1, but without
        /// the CFOP and note flags that exclude items from stock. It therefore also picks up
        /// confirmed notes the other fragment leaves out. Rows from the two fragments share a
        /// cTipo, so that column cannot tell them apart.
        /// </summary>
        private const string SqlNfFornecedorInventarioEntrada = @"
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
  
        ";

        /// <summary>
        /// Closes the derived table and joins each movement row to its packaging, so several
        /// packagings of one product merge into a single row per company and product. This works
        /// because every branch has already converted its quantities to base units. For example, an
        /// entry of 2 boxes of 12 and an exit of 5 units give 24 − 5 = 19. {1} must be the same
        /// text placed in the head's SELECT, because a non-aggregated expression has to appear in
        /// GROUP BY. {2} lands between the join and GROUP BY, where a WHERE filter fits.
        /// QtdeEmbalagemTributavel is grouped but not selected, so {1} may refer to it.
        /// </summary>
        private const string SqlEstoqueGroupBy = @"
            ) AS Q ON PE.cProdutoEmbalagem = Q.cProdutoEmbalagem
            {2}
            GROUP BY Q.cEmpresa, P.cProduto, {1}, P.QtdeEmbalagemTributavel
        ";

        /// <summary>
        /// Head of the query. It reads the default price table from one row of
        /// VwSys_EmpresaParametro into a variable. If that view has no rows the variable stays
        /// NULL, so the LEFT JOIN to TbCad_FormacaoPreco matches nothing and any FPT columns used
        /// in {1} are NULL. The price join goes through the product's taxable packaging, not the
        /// packaging of the movement. The ECF branch (cTipo 4) skips sales listed in
        /// TbOpr_RetirarOperacaoItem, sales with a NumeroNF, sales whose Estado is not 0 or 3, and
        /// ECF records with Estado 1. The initial-stock branch (cTipo 5) has no date filter, so it
        /// adds to the balance for any cutoff. The text ends inside the open parenthesis, so
        /// fragments must follow it.
        /// </summary>
        private const string SqlEstoqueFiscalPorData = @"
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

        ";

        private const string SqlEstoqueGerencialPorData = @"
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

        ";
    }
}
