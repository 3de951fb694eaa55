-- The price tables of each company (the PDV server's TabelaPreco), the back office's id as IdGestor.
CREATE OR REPLACE VIEW `VwCad_TabelaPrecoPDV` AS
SELECT te.`cEmpresa` AS `cEmpresa`, t.`cTabelaPreco` AS `cTabelaPreco`, t.`Descricao` AS `Descricao`, NULL AS `cCliente`,
  NULL AS `cPlano`, t.`cTabelaPreco` AS `IdGestor`
FROM `TbCad_TabelaPreco` t
INNER JOIN `TbCad_TabelaPrecoEmpresa` te ON te.`cTabelaPreco` = t.`cTabelaPreco`
