-- The own invoice items (NotaFiscalPropriaItemNaoDevolvidoVW) with what is not yet returned by the customer of
-- each: its quantity less what the returns not cancelled hold of it; an item returned in full is left out
-- (nothing left to return).
CREATE OR REPLACE VIEW `VwOpr_NotaFiscalPropriaItemNaoDevolvido` AS
SELECT i.*, i.`Quantidade` - COALESCE((SELECT SUM(r.`Quantidade`) FROM `TbOpr_NotaFiscalPropriaDevolucaoItem` r
    INNER JOIN `TbOpr_NotaFiscalPropriaDevolucao` d ON d.`cEmpresa` = r.`cEmpresa` AND d.`cOperacao` = r.`cOperacao`
    WHERE r.`cNotaFiscalPropriaItem` = i.`cNotaFiscalPropriaItem` AND r.`cEmpresa` = i.`cEmpresa` AND d.`Estado` <> 10), 0) AS `QuantidadeNaoDevolvida`
FROM `TbOpr_NotaFiscalPropriaItem` i
WHERE i.`Quantidade` > COALESCE((SELECT SUM(r.`Quantidade`) FROM `TbOpr_NotaFiscalPropriaDevolucaoItem` r
    INNER JOIN `TbOpr_NotaFiscalPropriaDevolucao` d ON d.`cEmpresa` = r.`cEmpresa` AND d.`cOperacao` = r.`cOperacao`
    WHERE r.`cNotaFiscalPropriaItem` = i.`cNotaFiscalPropriaItem` AND r.`cEmpresa` = i.`cEmpresa` AND d.`Estado` <> 10), 0)
