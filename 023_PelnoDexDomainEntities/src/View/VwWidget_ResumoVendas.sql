-- The company's sales (cancelled ones left out: Estado 10) summed by day: the services' net totals.
CREATE OR REPLACE VIEW `VwWidget_ResumoVendas` AS
SELECT v.`Data` AS `Data`, SUM(a.`ValorTotalLiquido`) AS `Valor`, v.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_Venda` v
INNER JOIN `TbOpr_Atendimento` a ON a.`cAtendimento` = v.`cAtendimento` AND a.`cEmpresa` = v.`cEmpresa`
WHERE v.`Estado` <> 10
GROUP BY v.`cEmpresa`, v.`Data`
