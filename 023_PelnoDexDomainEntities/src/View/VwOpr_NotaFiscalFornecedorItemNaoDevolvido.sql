-- The supplier invoice items (NotaFiscalFornecedorItemNaoDevolvidoVW) with what is not yet returned to the supplier
-- of each: its quantity less what the returns not cancelled hold of it; an item returned in full is left out
-- (nothing left to return).
CREATE OR REPLACE VIEW `VwOpr_NotaFiscalFornecedorItemNaoDevolvido` AS
SELECT i.*, i.`Quantidade` - COALESCE((SELECT SUM(r.`Quantidade`) FROM `TbOpr_NotaFiscalFornecedorDevolucaoItem` r
    INNER JOIN `TbOpr_NotaFiscalFornecedorDevolucao` d ON d.`cEmpresa` = r.`cEmpresa` AND d.`cOperacao` = r.`cOperacao`
    WHERE r.`cNotaFiscalFornecedorItem` = i.`cNotaFiscalFornecedorItem` AND r.`cEmpresa` = i.`cEmpresa` AND d.`Estado` <> 10), 0) AS `QuantidadeNaoDevolvida`
FROM `TbOpr_NotaFiscalFornecedorItem` i
WHERE i.`Quantidade` > COALESCE((SELECT SUM(r.`Quantidade`) FROM `TbOpr_NotaFiscalFornecedorDevolucaoItem` r
    INNER JOIN `TbOpr_NotaFiscalFornecedorDevolucao` d ON d.`cEmpresa` = r.`cEmpresa` AND d.`cOperacao` = r.`cOperacao`
    WHERE r.`cNotaFiscalFornecedorItem` = i.`cNotaFiscalFornecedorItem` AND r.`cEmpresa` = i.`cEmpresa` AND d.`Estado` <> 10), 0)
