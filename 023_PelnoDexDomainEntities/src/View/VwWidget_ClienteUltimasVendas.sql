-- The quantities each customer bought in each company (valid items, Estado 0, of sales not cancelled, Estado 10) summed by month.
CREATE OR REPLACE VIEW `VwWidget_ClienteUltimasVendas` AS
SELECT MONTH(v.`Data`) AS `Mes`, YEAR(v.`Data`) AS `Ano`, CAST(SUM(i.`Quantidade`) AS SIGNED) AS `Quantidade`, a.`cCliente` AS `Cliente`, v.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_Venda` v
INNER JOIN `TbOpr_Atendimento` a ON a.`cAtendimento` = v.`cAtendimento` AND a.`cEmpresa` = v.`cEmpresa`
INNER JOIN `TbOpr_AtendimentoItem` i ON i.`cAtendimento` = a.`cAtendimento` AND i.`cEmpresa` = a.`cEmpresa`
WHERE v.`Estado` <> 10 AND i.`Estado` = 0
GROUP BY v.`cEmpresa`, a.`cCliente`, YEAR(v.`Data`), MONTH(v.`Data`)
