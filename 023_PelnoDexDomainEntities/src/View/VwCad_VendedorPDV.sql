-- The company's salespeople the PDV receives (VendedorPdvVW), by their person's name, with their password.
CREATE OR REPLACE VIEW `VwCad_VendedorPDV` AS
SELECT v.`cVendedor` AS `cVendedor`, v.`cEmpresa` AS `cEmpresa`, p.`NomeRazao` AS `Descricao`, v.`Senha` AS `Senha`,
  NULL AS `CartaoID`, NULL AS `CartaoRegistroId`
FROM `TbCad_Vendedor` v
LEFT JOIN `TbCad_Pessoa` p ON p.`cPessoa` = v.`cPessoa`
