namespace PelnoDex.Business.Operacoes.Estoque
{
    public static partial class EstoqueBusiness
    {
        /// <summary>
        /// The stock of each product on a date, one row per company and product, given on the
        /// product's taxable packaging (cProdutoEmbalagem) in the product's base unit: EstoqueAtual
        /// counts every movement, EstoqueFiscalAtual only the initial stock and the invoices
        /// (supplier entries with confirmed stock, own invoices authorised). {0} is the last day
        /// ('yyyy.MM.dd'), {1} conditions on the product (alias P), each starting with AND; the
        /// text ends in the WHERE clause, so conditions on QF (cEmpresa) can be appended.
        /// </summary>
        public const string QueryEstoque = @"
            SELECT QF.cEmpresa, QF.cProdutoEmbalagem, QF.EstoqueAtual, QF.EstoqueFiscalAtual
            FROM (
                SELECT Q.cEmpresa, P.cProduto, P.cProdutoEmbalagemTributavel AS cProdutoEmbalagem,
                    SUM(Q.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) * (2 * Q.IsEntrada - 1)) AS EstoqueAtual,
                    SUM(Q.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100) * (2 * Q.IsEntrada - 1) * Q.IsFiscal) AS EstoqueFiscalAtual
                FROM (
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.EstoqueInicial AS Quantidade, 1 AS IsEntrada, 1 AS IsFiscal
                    FROM TbCad_ProdutoEstoqueInicial I

                    UNION ALL
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.Quantidade, 1, 1
                    FROM TbOpr_NotaFiscalFornecedorItem I
                    INNER JOIN TbOpr_NotaFiscalFornecedor NF ON NF.cEmpresa = I.cEmpresa AND NF.cPessoa = I.cPessoa
                        AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo AND NF.Serie = I.Serie AND NF.Numero = I.Numero
                    WHERE NF.IsEstoqueConfirmado = 1 AND NF.IsNaoContabilizaEstoque = 0 AND CAST(NF.DataLancamento AS DATE) <= '{0}'

                    UNION ALL
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.Quantidade, C.IsEntrada, 1
                    FROM TbOpr_NotaFiscalPropriaItem I
                    INNER JOIN TbOpr_NotaFiscalPropria NF ON NF.cEmpresa = I.cEmpresa AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
                        AND NF.Serie = I.Serie AND NF.Numero = I.Numero
                    INNER JOIN TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
                    WHERE NF.Estado = 3 AND NF.IsNaoContabilizaEstoque = 0 AND CAST(NF.DataEmissao AS DATE) <= '{0}'

                    UNION ALL
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.Quantidade, 0, 0
                    FROM TbOpr_AtendimentoItem I
                    INNER JOIN TbOpr_Venda V ON V.cAtendimento = I.cAtendimento AND V.cEmpresa = I.cEmpresa
                    WHERE I.Estado = 0 AND V.Estado <> 10 AND CAST(V.DataHora AS DATE) <= '{0}'
                        AND NOT EXISTS (SELECT 1 FROM TbOpr_VendaEcf E WHERE E.cVenda = V.cVenda AND E.cEmpresa = V.cEmpresa)

                    UNION ALL
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.Quantidade, 1, 0
                    FROM TbOpr_EntradaEstoque I
                    WHERE CAST(I.DataHora AS DATE) <= '{0}'

                    UNION ALL
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.Quantidade, 0, 0
                    FROM TbOpr_SaidaEstoque I
                    WHERE CAST(I.DataHora AS DATE) <= '{0}'

                    UNION ALL
                    SELECT I.cEmpresa, I.cProdutoEmbalagem, I.Quantidade, 1, 0
                    FROM TbOpr_CompraNaoFiscalItem I
                    INNER JOIN TbOpr_CompraNaoFiscal C ON C.cEmpresa = I.cEmpresa AND C.cCompraNaoFiscal = I.cCompraNaoFiscal
                    WHERE C.IsEstoqueConfirmado = 1 AND C.Estado IN (1, 2) AND C.Data <= '{0}'
                ) AS Q
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = Q.cProdutoEmbalagem
                INNER JOIN TbCad_Produto P ON P.cProduto = PE.cProduto
                GROUP BY Q.cEmpresa, P.cProduto, P.cProdutoEmbalagemTributavel
            ) AS QF
            INNER JOIN TbCad_Produto P ON P.cProduto = QF.cProduto
            WHERE 1 = 1 {1}
            ";
    }
}
