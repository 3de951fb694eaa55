-- The company's comandas: those in use (with a service still open: Aberto, separation or financial data finished) with what
-- they consumed and its average, and the free ones.
CREATE OR REPLACE VIEW `VwWidget_ResumoComanda` AS
SELECT 'Em uso' AS `Situacao`, COUNT(DISTINCT a.`cComanda`) AS `Quantidade`, SUM(a.`ValorTotalLiquido`) AS `TotalConsumo`,
    SUM(a.`ValorTotalLiquido`) / COUNT(DISTINCT a.`cComanda`) AS `Media`, a.`cEmpresa` AS `cEmpresa`
FROM `TbOpr_Atendimento` a
WHERE a.`cComanda` IS NOT NULL AND a.`Estado` IN (1, 2, 3)
GROUP BY a.`cEmpresa`
UNION ALL
SELECT 'Livres', COUNT(*), 0, 0, c.`cEmpresa`
FROM `TbCad_Comanda` c
WHERE NOT EXISTS (SELECT 1 FROM `TbOpr_Atendimento` a WHERE a.`cComanda` = c.`cComanda` AND a.`Estado` IN (1, 2, 3))
GROUP BY c.`cEmpresa`
