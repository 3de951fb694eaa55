-- Each customer's sales (cancelled ones left out: Estado 10) in each company summed by month: the services' net totals.
CREATE OR REPLACE VIEW `VwWidget_ClienteTreeLinesTotalVendaQuantidadeProduto` AS
SELECT MONTH(v.`Data`) AS `Mes`, YEAR(v.`Data`) AS `Ano`, SUM(a.`ValorTotalLiquido`) AS `ValorVenda`, a.`cCliente` AS `Cliente`, v.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_Venda` v
INNER JOIN `TbOpr_Atendimento` a ON a.`cAtendimento` = v.`cAtendimento` AND a.`cEmpresa` = v.`cEmpresa`
WHERE v.`Estado` <> 10
GROUP BY v.`cEmpresa`, a.`cCliente`, YEAR(v.`Data`), MONTH(v.`Data`)
