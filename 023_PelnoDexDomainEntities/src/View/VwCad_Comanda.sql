-- The tables and tabs (comandas) with their open service (Estado 1), if any: its item count and its products' and
-- services' totals; no exclusive customer is kept.
CREATE OR REPLACE VIEW `VwCad_Comanda` AS
SELECT C.*, IFNULL((SELECT COUNT(*) FROM `TbOpr_AtendimentoItem` I WHERE I.`cAtendimento` = A.`cAtendimento`), 0) AS `QtdItens`,
  IFNULL(A.`ValorTotalLiquidoProduto`, 0) AS `ValorTotalItens`, IFNULL(A.`ValorTotalLiquidoServico`, 0) AS `ValorTotalServicos`,
  A.`cAtendimento` IS NOT NULL AS `IsAberta`, A.`cAtendimento`, A.`cCliente`, NULL AS `cClienteExlusivo`
FROM `TbCad_Comanda` C
LEFT JOIN `TbOpr_Atendimento` A ON A.`cComanda` = C.`cComanda` AND A.`Estado` = 1
