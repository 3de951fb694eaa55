-- The treasuries (the PDV server's Tesouraria).
CREATE OR REPLACE VIEW `VwCad_FinanceiroTesourariaPDV` AS
SELECT t.`cEmpresa` AS `cEmpresa`, t.`cTesouraria` AS `cTesouraria`, t.`Descricao` AS `Descricao`
FROM `TbCad_FinanceiroTesouraria` t
