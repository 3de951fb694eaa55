-- The tabs of each company (ComandaPdvVW), blocked as the table keeps it (IsBloqueado).
CREATE OR REPLACE VIEW `VwCad_ComandaPDV` AS
SELECT c.`cComanda` AS `cComanda`, c.`cEmpresa` AS `cEmpresa`, c.`Descricao` AS `Descricao`, c.`Numero` AS `Numero`,
  c.`IsBloqueado` AS `IsBloqueada`, c.`IsEntrega` AS `IsEntrega`
FROM `TbCad_Comanda` c
