-- The PDV registers (the PDV server's Registradora).
CREATE OR REPLACE VIEW `VwCad_FinanceiroRegistradoraPDV` AS
SELECT r.`cEmpresa` AS `cEmpresa`, r.`cRegistradora` AS `cRegistradora`, r.`Descricao` AS `Descricao`
FROM `TbCad_FinanceiroRegistradora` r
WHERE r.`IsPDV` = 1
