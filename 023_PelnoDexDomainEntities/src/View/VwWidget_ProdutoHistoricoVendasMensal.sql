-- Each packaging's sales in each company (valid items, Estado 0, of sales not cancelled, Estado 10) by month: quantity, net total
-- and the average unit value (net total by quantity).
CREATE OR REPLACE VIEW `VwWidget_ProdutoHistoricoVendasMensal` AS
SELECT v.`cEmpresa` AS `cEmpresa`, i.`cProdutoEmbalagem` AS `cProdutoEmbalagem`, YEAR(v.`Data`) AS `Ano`, MONTH(v.`Data`) AS `Mes`,
    SUM(i.`ValorTotalLiquido`) / SUM(i.`Quantidade`) AS `ValorUnitarioMedio`, SUM(i.`Quantidade`) AS `Qtd`, SUM(i.`ValorTotalLiquido`) AS `ValorTotalLiquido`
FROM `TbOpr_Venda` v
INNER JOIN `TbOpr_Atendimento` a ON a.`cAtendimento` = v.`cAtendimento` AND a.`cEmpresa` = v.`cEmpresa`
INNER JOIN `TbOpr_AtendimentoItem` i ON i.`cAtendimento` = a.`cAtendimento` AND i.`cEmpresa` = a.`cEmpresa`
WHERE v.`Estado` <> 10 AND i.`Estado` = 0
GROUP BY v.`cEmpresa`, i.`cProdutoEmbalagem`, YEAR(v.`Data`), MONTH(v.`Data`)
