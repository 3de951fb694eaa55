-- The points of sale, of every company (the PDV server's PontoVenda).
CREATE OR REPLACE VIEW `VwCad_PontoVendaPDV` AS
SELECT e.`cEmpresa` AS `cEmpresa`, p.`cPontoVenda` AS `cPontoVenda`, p.`Descricao` AS `Descricao`
FROM `TbCad_PontoVenda` p
CROSS JOIN `TbCad_Empresa` e
