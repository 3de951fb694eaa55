-- The packagings (the PDV's products) of each rule of those Scanntech promotions (the PDV server's PromocaoScanntechProduto).
CREATE OR REPLACE VIEW `VwCad_PromocaoScanntechProdutoEmbalagemPDV` AS
SELECT p.`cEmpresa` AS `cEmpresa`, i.`cPromocao` AS `cPromocao`, e.`cPromocaoItem` AS `cPromocaoItem`, e.`cProdutoEmbalagem` AS `cProduto`
FROM `TbCad_PromocaoScanntechProdutoEmbalagem` e
INNER JOIN `TbCad_PromocaoScanntechItem` i ON i.`cPromocaoItem` = e.`cPromocaoItem`
INNER JOIN `TbCad_PromocaoScanntech` p ON p.`cPromocao` = i.`cPromocao` AND p.`IsInativo` = 0
