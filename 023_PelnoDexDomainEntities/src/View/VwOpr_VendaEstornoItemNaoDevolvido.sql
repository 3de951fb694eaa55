-- The sale items (VendaEstornoItemNaoDevolvidoVW) with what is not yet returned of each: its quantity less what the
-- reversals not cancelled hold of it; an item returned in full is left out (nothing left to return).
CREATE OR REPLACE VIEW `VwOpr_VendaEstornoItemNaoDevolvido` AS
SELECT i.*, i.`Quantidade` - COALESCE((SELECT SUM(r.`Quantidade`) FROM `TbOpr_VendaEstornoItem` r
    INNER JOIN `TbOpr_VendaEstorno` e ON e.`cEmpresa` = r.`cEmpresa` AND e.`cOperacao` = r.`cOperacao`
    WHERE r.`cAtendimentoItem` = i.`cAtendimentoItem` AND e.`Estado` <> 10), 0) AS `QuantidadeNaoDevolvida`
FROM `TbOpr_AtendimentoItem` i
WHERE i.`Quantidade` > COALESCE((SELECT SUM(r.`Quantidade`) FROM `TbOpr_VendaEstornoItem` r
    INNER JOIN `TbOpr_VendaEstorno` e ON e.`cEmpresa` = r.`cEmpresa` AND e.`cOperacao` = r.`cOperacao`
    WHERE r.`cAtendimentoItem` = i.`cAtendimentoItem` AND e.`Estado` <> 10), 0)
