-- The tab locations (tables) of each company (the PDV server's LocalizacaoComanda).
CREATE OR REPLACE VIEW `VwCad_LocalizacaoComandaPDV` AS
SELECT l.`cEmpresa` AS `cEmpresa`, l.`cLocalizacaoComanda` AS `cLocalizacaoComanda`, l.`Descricao` AS `Descricao`, l.`Numero` AS `Numero`
FROM `TbCad_LocalizacaoComanda` l
