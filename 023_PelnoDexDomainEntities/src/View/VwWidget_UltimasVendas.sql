-- The company's sales (cancelled ones left out: Estado 10) summed by month: the services' net totals.
CREATE OR REPLACE VIEW `VwWidget_UltimasVendas` AS
SELECT MONTH(v.`Data`) AS `Mes`, YEAR(v.`Data`) AS `Ano`, SUM(a.`ValorTotalLiquido`) AS `Valor`, v.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_Venda` v
INNER JOIN `TbOpr_Atendimento` a ON a.`cAtendimento` = v.`cAtendimento` AND a.`cEmpresa` = v.`cEmpresa`
WHERE v.`Estado` <> 10
GROUP BY v.`cEmpresa`, YEAR(v.`Data`), MONTH(v.`Data`)
