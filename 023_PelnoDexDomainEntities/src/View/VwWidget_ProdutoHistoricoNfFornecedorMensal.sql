-- Each packaging's purchases on supplier invoices in each company by month of issue: quantity, net total and the average unit
-- value (net total by quantity).
CREATE OR REPLACE VIEW `VwWidget_ProdutoHistoricoNfFornecedorMensal` AS
SELECT i.`cEmpresa` AS `cEmpresa`, i.`cProdutoEmbalagem` AS `cProdutoEmbalagem`, YEAR(n.`DataEmissao`) AS `Ano`, MONTH(n.`DataEmissao`) AS `Mes`,
    SUM(i.`ValorTotalLiquido`) / SUM(i.`Quantidade`) AS `ValorUnitarioMedio`, SUM(i.`Quantidade`) AS `Qtd`, SUM(i.`ValorTotalLiquido`) AS `ValorTotalLiquido`
FROM `TbOpr_NotaFiscalFornecedorItem` i
INNER JOIN `TbOpr_NotaFiscalFornecedor` n ON n.`cEmpresa` = i.`cEmpresa` AND n.`cPessoa` = i.`cPessoa` AND n.`cNotaFiscalModelo` = i.`cNotaFiscalModelo`
    AND n.`Serie` = i.`Serie` AND n.`Numero` = i.`Numero`
WHERE i.`cProdutoEmbalagem` IS NOT NULL
GROUP BY i.`cEmpresa`, i.`cProdutoEmbalagem`, YEAR(n.`DataEmissao`), MONTH(n.`DataEmissao`)
