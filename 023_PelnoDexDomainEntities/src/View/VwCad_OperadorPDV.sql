-- The PDV operators (OperadorPdvVW): each active user who is a salesperson (TbCad_Vendedor.cUsuario) and is the
-- default salesperson of a PDV register, with that register's company and the company's first treasury.
CREATE OR REPLACE VIEW `VwCad_OperadorPDV` AS
SELECT u.`cUsuario` AS `cUsuario`, r.`cEmpresa` AS `cEmpresa`, u.`cUsuario` AS `cOperador`, u.`Nome` AS `Nome`, u.`Senha` AS `Senha`,
  v.`cVendedor` AS `cVendedor`, r.`cRegistradora` AS `cRegistradora`,
  (SELECT MIN(t.`cTesouraria`) FROM `TbCad_FinanceiroTesouraria` t WHERE t.`cEmpresa` = r.`cEmpresa`) AS `cTesouraria`
FROM `TbCad_Usuario` u
INNER JOIN `TbCad_Vendedor` v ON v.`cUsuario` = u.`cUsuario`
INNER JOIN `TbCad_FinanceiroRegistradora` r ON r.`cVendedorPadrao` = v.`cVendedor` AND r.`IsPDV` = 1
WHERE u.`Ativo` = 1
