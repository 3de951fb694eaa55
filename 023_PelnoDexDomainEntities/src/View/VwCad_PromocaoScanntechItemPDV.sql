-- The rules of those Scanntech promotions (the PDV server's PromocaoScanntechItem).
CREATE OR REPLACE VIEW `VwCad_PromocaoScanntechItemPDV` AS
SELECT p.`cEmpresa` AS `cEmpresa`, i.`cPromocao` AS `cPromocao`, i.`cPromocaoItem` AS `cPromocaoItem`, i.`Tipo` AS `Tipo`,
  i.`Quantidade` AS `Quantidade`
FROM `TbCad_PromocaoScanntechItem` i
INNER JOIN `TbCad_PromocaoScanntech` p ON p.`cPromocao` = i.`cPromocao` AND p.`IsInativo` = 0
